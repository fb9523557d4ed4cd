/*
 * Maps a row of table TMVSVERSOES, holding a type, a version description and a command alias, onto
 * a ModelBase entity. Each property setter stores the value and sets IncField on the mapping field
 * that the constructor registered for that attribute. The string constructor assigns Tipo and then
 * calls Load. NomeComandoLdxProc looks up the command alias for the current user's team version.
 */
using System;
using Persistencia;
using System.Landix;
using Java.Net;
using Android.Locations;
using Android.Net;
using Android.Net.Wifi;
using Android.Graphics;
using System.Net.Sockets;
using Android.Provider;
using Android.Database;
using Android.Telephony;
using Android.Content.Res;
namespace Modelo
{
    public class MDN_Versao : ModelBase
    {
        public string Tipo
        {
            get
            {
                return _tipo;
            }
            set
            {
                _tipo = value;
                // This attribute name must match the one passed to AddField in the constructor for
                // the flag to land on this column.
                base.MappingTable.Fields.Find(p => p.Atributo == "_tipo").IncField = true;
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
                base.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }
        public string ApelidoCmdDescarga
        {
            get
            {
                return _apelidoCmdDescarga;
            }
            set
            {
                _apelidoCmdDescarga = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_apelidoCmdDescarga").IncField = true;
            }
        }

        /// <summary>
        /// Initial values are written to the fields directly, so their IncField flags stay unset
        /// until a setter runs.
        /// </summary>
        private string _tipo = "A";
        private string _descricao = "00.00.00";
        private string _apelidoCmdDescarga = "-";

        public MDN_Versao() : base(Persistencia.Conexao.Connection)
        {
            base.MappingTable = new MappingTable("TMVSVERSOES");

            base.MappingTable.AddField("DSTPVD", "_tipo", true, true);
            base.MappingTable.AddField("DSVSSM", "_descricao", false, true);
            base.MappingTable.AddField("DSCDSG", "_apelidoCmdDescarga", false, true);
        }

        public MDN_Versao(string tipo) : this()
        {
            // Tipo is assigned through the setter, so its field is flagged before Load runs.
            Tipo = tipo;
            Load();
        }

        public static string NomeComandoLdxProc()
        {
            // A null team version becomes empty, and each single quote is doubled so the value
            // stays inside the SQL literal: 1'0 becomes 1''0.
            string versao = (MDN_GlobalVars.Usuario.Equipe.Versao ?? string.Empty).Replace("'", "''");

            // Reads DSCDSG from the rows whose DSVSSM equals that version, through a throwaway
            // instance used only for its connection and mapping.
            return new MDN_Versao().RetrieveALL("DSCDSG", "WHERE DSVSSM = '" + versao + "' ").FieldByName("DSCDSG").AsString;
        }
        
    }
}
