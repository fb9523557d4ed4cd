/*
 * Three independent infrastructure tests: name-keyed counters from MDN_Generator kept in a table
 * of a new SQLite file, MDN_Enumerator converting a record status to its letter and back, and the
 * connection record keeping the address a later load writes after logon stored an empty one. The
 * database tests replace the static Conexao, hence the shared "Conexao" collection.
 */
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
            // Creates the counter table in the new file; the counters below start from it empty.
            Assert.True(MDN_Generator.CriaTabela(out nomeTabela));

            // Each call uses a new MDN_Generator object, yet the values go 1, 2 and then 3, so the
            // count is kept outside the object.
            Assert.Equal(1, new MDN_Generator(EN_Generator.INC_TMVSCAB.ToString()).NextVal());
            Assert.Equal(2, new MDN_Generator(EN_Generator.INC_TMVSCAB.ToString()).NextVal());
            // Cada nome tem o seu contador.
            Assert.Equal(1, new MDN_Generator(ENN_Generator.INC_TMVSLOG.ToString()).NextVal());
            // The INC_TMVSLOG counter started at 1 and left INC_TMVSCAB going on from 2 to 3.
            Assert.Equal(3, new MDN_Generator(EN_Generator.INC_TMVSCAB.ToString()).NextVal());
        }

        [Fact]
        public void EnumeratorConverteLetraDoRegistroNosDoisSentidos()
        {
            // Enum to letter: EXCLUIDO gives "E"; the next line checks the other direction with
            // "A".
            Assert.Equal("E", MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO));
            Assert.Equal(ENN_StatusRegistro.ALTERADO, MDN_Enumerator.ConvertCharToEnum(typeof(ENN_StatusRegistro), "A"));
            // Letra desconhecida: INDEFINIDO, que volta como "".
            object indefinido = MDN_Enumerator.ConvertCharToEnum(typeof(ENN_StatusRegistro), "X");
            Assert.Equal(ENN_StatusRegistro.INDEFINIDO, indefinido);
            // The round trip of an unknown letter ends at the empty string, not at "X".
            Assert.Equal("", MDN_Enumerator.ConvertEnumToChar(indefinido));
        }
        [Fact]
        public void ConexaoVaziaGravadaNoLogonNaoEscondeOEnderecoDaCarga()
        {
            Conexao.Connection = null;
            Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;
            Conexao.SQLiteStringConnection.DataSource = Path.Combine(Path.GetTempPath(), "cnx_" + Guid.NewGuid().ToString("N") + ".db3");
            Conexao.Connection.Open();
            string nomeTabela;
            // Creates the connection tables, including TMVSCONEXAO with the default row whose
            // CDCNX is '1'.
            Assert.True(MDN_Conexao.CriaTabelasConexao(out nomeTabela));
            // O logon grava usuário e senha na conexão padrão, ainda sem endereço: servidor, porta e chave vazios
            Assert.True(new MDN_Conexao().AtualizarUser("VEND", "1"));
            // A carga traz o endereço da conexão
            Conexao.Connection.Execute("UPDATE TMVSCONEXAO SET SERVER = '127.0.0.1', PORTA = '5000', SECRET = 'chave' WHERE CDCNX = '1'");

            // A new object reads the row again: the address fields come from the load and the user
            // name from the logon.
            MDN_Conexao conexao = new MDN_Conexao();
            Assert.Equal("127.0.0.1", conexao.Servidor);
            Assert.Equal("5000", conexao.Porta);
            Assert.Equal("chave", conexao.Secret);
            Assert.Equal("VEND", conexao.UsuarioLMMC);
        }
    }
}
