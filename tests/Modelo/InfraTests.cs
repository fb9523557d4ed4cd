using System;
using System.IO;
using System.Landix;
using Modelo;
using Persistencia;
using Xunit;

namespace Tests.Modelo
{
    [Collection("Conexao")]
    public class InfraTests
    {
        [Fact]
        public void GeradorEntregaCodigosSeguidosPorNome()
        {
            Conexao.Connection = null;
            Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;
            Conexao.SQLiteStringConnection.DataSource = Path.Combine(Path.GetTempPath(), "g3_" + Guid.NewGuid().ToString("N") + ".db3");
            Conexao.Connection.Open();
            string nomeTabela;
            Assert.True(MDN_Generator.CriaTabela(out nomeTabela));

            Assert.Equal(1, new MDN_Generator(EN_Generator.INC_TMVSCAB.ToString()).NextVal());
            Assert.Equal(2, new MDN_Generator(EN_Generator.INC_TMVSCAB.ToString()).NextVal());
            // Cada nome tem o seu contador.
            Assert.Equal(1, new MDN_Generator(ENN_Generator.INC_TMVSLOG.ToString()).NextVal());
            Assert.Equal(3, new MDN_Generator(EN_Generator.INC_TMVSCAB.ToString()).NextVal());
        }

        [Fact]
        public void EnumeratorConverteLetraDoRegistroNosDoisSentidos()
        {
            Assert.Equal("E", MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO));
            Assert.Equal(ENN_StatusRegistro.ALTERADO, MDN_Enumerator.ConvertCharToEnum(typeof(ENN_StatusRegistro), "A"));
            // Letra desconhecida: INDEFINIDO, que volta como "".
            object indefinido = MDN_Enumerator.ConvertCharToEnum(typeof(ENN_StatusRegistro), "X");
            Assert.Equal(ENN_StatusRegistro.INDEFINIDO, indefinido);
            Assert.Equal("", MDN_Enumerator.ConvertEnumToChar(indefinido));
        }
    }
}
