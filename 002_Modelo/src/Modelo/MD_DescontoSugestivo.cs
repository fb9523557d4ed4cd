/*
 * Maps one row of TMVODESCSUGEST, the suggested discount percentage for a seller, a client group
 * and a product group. Each setter stores its value and sets IncField on the matching mapping
 * entry. The keyed constructor chains to the parameterless one first, so the mapping exists before
 * those setters run, and then loads the row.
 */
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_DescontoSugestivo : ModelBase
    {
        #region Atributos
        private string _codVendedor = "0";
        private string _codGrupoClientes = "0";
        private string _codGrupoProduto = "0";
        private decimal _percDescontoSugestivo = 0;
        #endregion Atributos

        #region Propriedades
        public string CodVendedor
        {
            get
            {
                return _codVendedor;
            }
            set
            {
                _codVendedor = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codVendedor").IncField = true;
            }
        }

        public string CodGrupoClientes
        {
            get
            {
                return _codGrupoClientes;
            }
            set
            {
                _codGrupoClientes = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codGrupoClientes").IncField = true;
            }
        }

        public string CodGrupoProduto
        {
            get
            {
                return _codGrupoProduto;
            }
            set
            {
                _codGrupoProduto = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codGrupoProduto").IncField = true;
            }
        }

        public decimal PercDescontoSugestivo
        {
            get
            {
                return _percDescontoSugestivo;
            }
            set
            {
                _percDescontoSugestivo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_percDescontoSugestivo").IncField = true;
            }
        }

        #endregion Propriedades

        #region Metodos

        public MD_DescontoSugestivo()
            : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new Persistencia.MappingTable("TMVODESCSUGEST");
            // The seller code is kept in column CDEQP, not in a column named after the seller.
            this.MappingTable.AddField("CDEQP", "_codVendedor", true, true);
            this.MappingTable.AddField("CDGRCL", "_codGrupoClientes", true, true);
            this.MappingTable.AddField("CDGRPR", "_codGrupoProduto", true, true);
            this.MappingTable.AddField("PCDSSG", "_percDescontoSugestivo", false, true);
        }

        /// <summary>
        /// Arguments come in the order seller, product group, client group, which differs from the
        /// column order above; swapping the two group codes loads with a different key.
        /// </summary>
        public MD_DescontoSugestivo(string codVendedor, string codGrupoProduto, string codGrupoClientes)
            : this()
        {
            this.CodVendedor = codVendedor;
            this.CodGrupoProduto = codGrupoProduto;
            this.CodGrupoClientes = codGrupoClientes;

            // Load runs only after all three key setters, so every key field is set and flagged
            // before the row is read.
            this.Load();
        }

        #endregion Metodos
    }
}
