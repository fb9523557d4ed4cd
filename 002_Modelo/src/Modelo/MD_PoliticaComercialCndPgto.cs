/*
 * Models a TMVOPOCOMERCIALCOND row that links a commercial policy to a payment condition, keyed by
 * two string codes. Each reference property creates its object from the stored code on first read.
 * Each setter copies the code from the assigned object and flags the matching mapping entry. The
 * two-argument constructor fills both key fields before Load runs.
 */
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_PoliticaComercialCndPgto : ModelBase
    {
        private MD_PoliticaComercial _politicaComercial;
        private MD_CondicaoPagamento _condicaoPagamento;
        private string _codPoliticaComercial = "0";
        private string _codCondicaoPagamento = "0";

        public MD_PoliticaComercial PoliticaComercial
        {
            get
            {
                if (_politicaComercial == null)
                {
                    // Builds the policy from the stored code, "0" if nothing was assigned, through
                    // the constructor that loads it.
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
        public MD_CondicaoPagamento CondicaoPagamento
        {
            get
            {
                if (_condicaoPagamento == null)
                {
                    _condicaoPagamento = new MD_CondicaoPagamento(_codCondicaoPagamento);
                }
                return _condicaoPagamento;
            }
            set
            {
                _condicaoPagamento = value;
                // The condition's Codigo becomes the CDCNPG key value, which
                // ListaPoliticasComerciais matches against codCondPgto.
                _codCondicaoPagamento = _condicaoPagamento.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codCondicaoPagamento").IncField = true;
            }
        }
        public MD_PoliticaComercialCndPgto()
            : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOPOCOMERCIALCOND");
            MappingTable.AddField("CDPOCO", "_codPoliticaComercial", true, true);
            MappingTable.AddField("CDCNPG", "_codCondicaoPagamento", true, true);
        }
        public MD_PoliticaComercialCndPgto(MD_PoliticaComercial politicaComercial, MD_CondicaoPagamento cndPgto)
            : this()
        {
            // Both links are assigned before Load, so the CDPOCO and CDCNPG fields already hold
            // the given codes.
            this.PoliticaComercial = politicaComercial;
            this.CondicaoPagamento = cndPgto; 
            this.Load();
        }
    }
}
