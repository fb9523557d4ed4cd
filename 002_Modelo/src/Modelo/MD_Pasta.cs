/*
 * Maps one TMVOPASTA row, with key column CDPST and column DSPST, onto two string properties; each
 * setter stores the value and flags its mapped field as included. Setters need the mapping built
 * in the parameterless constructor, so the keyed constructor chains to it before setting Codigo
 * and calling Load.
 */
using System.Runtime.CompilerServices;

namespace Modelo
{
    public class MD_Pasta : Persistencia.ModelBase
    {
        public string Codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                _codigo = value;
                // The text must match the attribute name given to AddField, or the lookup finds no
                // field to flag.
                base.MappingTable.Fields.Find((Persistencia.TableField p) => p.Atributo == "_codigo").IncField = true;
            }
        }
        public string Descricao
        {
            get
            {
                return _descricao;
            }
            set
            {
                _descricao = value;
                base.MappingTable.Fields.Find((Persistencia.TableField p) => p.Atributo == "_descricao").IncField = true;
            }
        }

        private string _codigo = "0";
        private string _descricao = "";

        public MD_Pasta()
            : base(Persistencia.Conexao.Connection)
        {
            base.MappingTable = new Persistencia.MappingTable("TMVOPASTA");

            base.MappingTable.AddField("CDPST", "_codigo", true, true);
            base.MappingTable.AddField("DSPST", "_descricao", false, false);
        }

        public MD_Pasta(string codigo)
            : this()
        {
            Codigo = codigo;
            Load();
        }
    }
}
