using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Landix;
using Modelo;
using Persistencia;
using Xunit;

namespace Tests.Modelo
{
    [Collection("Conexao")]
    public class SchemaTests
    {
        // Derivam de ModelBase mas não montam MappingTable: fazem o próprio SQL (MD_Catalogo
        // ainda só se constrói sobre um pedido gravado).
        private static readonly string[] SemMapeamento = { "MD_CadGenerico", "MD_Catalogo", "MDN_ConfiguraColunaGrid", "MDN_Retorno" };

        [Fact]
        public void CadaModeloSelecionaSuaTabelaNoBancoDoSchema()
        {
            // Banco novo: as tabelas que o app cria ao iniciar e as do schema.sql, que vêm na carga.
            Conexao.Connection = null;
            Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;
            Conexao.SQLiteStringConnection.DataSource = Path.Combine(Path.GetTempPath(), "schema_" + Guid.NewGuid().ToString("N") + ".db3");
            Assert.True(Conexao.Connection.Open());
            string tabela;
            Assert.True(MD_Inicializacao.CriaTabelasIniciais(out tabela), tabela);
            Conexao.Connection.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "schema.sql")));
            Assert.True(MD_Inicializacao.CriaTabelasFixas(out tabela), tabela);

            List<string> falhas = new List<string>();
            int verificados = 0;
            IEnumerable<Type> modelos = typeof(MD_Inicializacao).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(ModelBase)) && !t.IsAbstract && !SemMapeamento.Contains(t.Name)).OrderBy(t => t.FullName);
            foreach (Type tipo in modelos)
            {
                // O construtor mais simples do modelo (MD_PedidoItem só tem protegidos), com valores vazios.
                ConstructorInfo ctor = tipo.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .OrderBy(c => c.GetParameters().Length).First();
                ModelBase modelo;
                try
                {
                    modelo = (ModelBase)ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : (p.ParameterType == typeof(string) ? "" : null)).ToArray());
                }
                catch (Exception ex)
                {
                    falhas.Add(tipo.Name + " (construtor): " + (ex.InnerException ?? ex).Message);
                    continue;
                }
                if (modelo.MappingTable == null)
                {
                    falhas.Add(tipo.Name + ": sem MappingTable");
                    continue;
                }
                try
                {
                    // O SELECT que o próprio modelo monta do seu MappingTable.
                    modelo.RetrieveALL().Dispose();
                    verificados++;
                }
                catch (Exception ex)
                {
                    falhas.Add(tipo.Name + " (" + modelo.MappingTable.NomeTabela + "): " + ex.Message);
                }
            }
            Conexao.Connection.Close();
            Conexao.Connection = null;
            Assert.True(falhas.Count == 0, verificados + " modelos verificados; falhas:\n" + string.Join("\n", falhas));
        }
    }
}
