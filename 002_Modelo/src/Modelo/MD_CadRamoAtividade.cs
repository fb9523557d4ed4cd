/*
 * Maps business-activity codes and descriptions to TMVORMATIV and adds a static query that lists
 * every activity. Instances follow the other models: setters flag fields through IncField, and the
 * code constructor sets Codigo before Load.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_CadRamoAtividade : ModelBase
    {
        private string _codigo = "0";
        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        private string _descricao = "";
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        public MD_CadRamoAtividade() : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVORMATIV");
            MappingTable.AddField("CDATIV", "_codigo", true, true);
            MappingTable.AddField("DSATIV", "_descricao", false, false);
        }

        public MD_CadRamoAtividade(string codigo) : this()
        {
            Codigo = codigo;
            Load();
        }

        public static Ldx_DbDataTable SelecionaCadRamoAtividade()
        {
            // This overload always asks for the blank first row.
            return SelecionaCadRamoAtividade(true);
        }

        public static Ldx_DbDataTable SelecionaCadRamoAtividade(Boolean firstLineBlank)
        {
            // With firstLineBlank, a row with an empty code and description is joined by UNION,
            // which also drops duplicate rows. The single ORDER BY sorts the combined result, so
            // the blank row's place comes from sorting on DSATIV. The leading space keeps the SQL
            // text valid when no blank row is added.
            var q = (firstLineBlank ? " SELECT '' AS CDATIV, '' AS DSATIV  UNION " : " ") +
                    " SELECT CDATIV, DSATIV FROM TMVORMATIV ORDER BY DSATIV ";
            return Conexao.Connection.SelectTable(q);
        }
    }
}
