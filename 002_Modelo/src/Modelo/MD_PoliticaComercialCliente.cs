/*
 * Models a TMVOPOCOMERCIALCLI row that links a commercial policy to a client through two string
 * key codes. Each reference property creates its object from the stored code on first read. Each
 * setter copies the code from the object it receives and flags its mapping entry. The two-argument
 * constructor sets both links before calling Load.
 */
using Persistencia;
using System.Landix;


namespace Modelo
{
    public class MD_PoliticaComercialCliente : ModelBase
    {
        private MD_PoliticaComercial _politicaComercial;
        private MD_Cliente _cliente;
        private string _codPoliticaComercial = "0";
        private string _codCliente = "0";

        public MD_PoliticaComercial PoliticaComercial
        {
            get
            {
                if (_politicaComercial == null)
                {
                    // Builds the policy from _codPoliticaComercial, "0" if never set, through the
                    // constructor that loads it.
                    _politicaComercial = new MD_PoliticaComercial(_codPoliticaComercial);
                }
                return _politicaComercial;
            }
            set
            {
                _politicaComercial = value;
                _codPoliticaComercial = _politicaComercial.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codPoliticaComercial").IncField = true;
            }
        }
        public MD_Cliente Cliente
        {
            get
            {
                if (_cliente == null)
                {
                    _cliente = new MD_Cliente(_codCliente);
                }
                return _cliente;
            }
            set
            {
                _cliente = value;
                // Only the client's Codigo is kept for the CDCL column; the object itself is
                // cached for later reads.
                _codCliente = _cliente.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codCliente").IncField = true;
            }
        }
        public MD_PoliticaComercialCliente()
            : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOPOCOMERCIALCLI");
            MappingTable.AddField("CDPOCO", "_codPoliticaComercial", true, true);
            MappingTable.AddField("CDCL", "_codCliente", true, true);
        }
        public MD_PoliticaComercialCliente(MD_PoliticaComercial politicaComercial, MD_Cliente cliente)
            : this()
        {
            this.PoliticaComercial = politicaComercial;
            this.Cliente = cliente;
            this.Load();
        }
    }
}
