// Stand-in for Mono.Data.Sqlite (Mono's SQLite provider): SqliteFunction and its attribute; the registered
// functions are created on every Microsoft.Data.Sqlite connection as it opens.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Mono.Data.Sqlite
{
    public enum FunctionType { Scalar, Aggregate }

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public sealed class SqliteFunctionAttribute : Attribute
    {
        public string Name { get; set; }
        public int Arguments { get; set; }
        public FunctionType FuncType { get; set; }
    }

    public abstract class SqliteFunction
    {
        /// <summary>
        /// Functions registered for the whole process.
        /// </summary>
        private static readonly List<Type> _funcoes = new List<Type>();

        /// <summary>
        /// State of one group of an aggregate function.
        /// </summary>
        private class Contexto
        {
            internal int Passo;
            internal object Dados;
        }

        /// <summary>
        /// As Mono does by itself, registers the classes marked with SqliteFunctionAttribute in the loaded assemblies.
        /// </summary>
        static SqliteFunction()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] tipos;
                try { tipos = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { tipos = e.Types; }
                foreach (Type tipo in tipos)
                    if (tipo != null && Attribute.IsDefined(tipo, typeof(SqliteFunctionAttribute), false))
                        RegisterFunction(tipo);
            }
        }

        public virtual void Step(object[] args, int stepNumber, ref object contextData)
        {
        }

        public virtual object Final(object contextData)
        {
            return null;
        }

        /// <summary>
        /// Registers the class (marked with SqliteFunctionAttribute) for every connection opened afterwards.
        /// </summary>
        public static void RegisterFunction(Type typ)
        {
            lock (_funcoes)
            {
                if (!_funcoes.Contains(typ))
                    _funcoes.Add(typ);
            }
        }

        internal static void RegistraNaConexao(Microsoft.Data.Sqlite.SqliteConnection cn)
        {
            Type[] tipos;
            lock (_funcoes)
            {
                tipos = _funcoes.ToArray();
            }
            foreach (Type tipo in tipos)
            {
                SqliteFunctionAttribute atributo = (SqliteFunctionAttribute)Attribute.GetCustomAttribute(tipo, typeof(SqliteFunctionAttribute));
                SqliteFunction funcao = (SqliteFunction)Activator.CreateInstance(tipo);
                if (atributo.FuncType == FunctionType.Aggregate)
                {
                    cn.CreateAggregate<Contexto, object>(atributo.Name, null, (contexto, args) =>
                    {
                        contexto = contexto ?? new Contexto();
                        contexto.Passo++;
                        funcao.Step(args, contexto.Passo, ref contexto.Dados);
                        return contexto;
                    }, contexto => funcao.Final(contexto == null ? null : contexto.Dados));
                }
            }
        }
    }
}
