// Stand-in for the Android host (Mono.Android): Android.Runtime.JNIEnv and JValue, the calls into the Java VM. There is
// no Java VM here: the Java objects are the stand-in's own, so a method is the instance method of the stand-in class
// named as the Java one with its first letter in upper case (public or not, as hidden Java methods are), taking the
// number of arguments of the signature.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    public static class JNIEnv
    {
        public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
        {
            Java.Lang.Class classe = (Java.Lang.Class)Java.Lang.Object.Valor(kls);
            // Arguments of "(I[BLjava/lang/String;)V": one a letter, an array with its item, a class up to ';'
            int argumentos = 0;
            for (int i = 1; signature[i] != ')'; i++)
                if (signature[i] != '[')
                {
                    argumentos++;
                    if (signature[i] == 'L')
                        i = signature.IndexOf(';', i);
                }
            MethodInfo metodo = classe.Tipo.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == char.ToUpperInvariant(name[0]) + name.Substring(1) && m.GetParameters().Length == argumentos);
            if (metodo == null)
                throw new Java.Lang.NoSuchMethodError("no method " + name + signature);
            return Java.Lang.Object.Referencia(metodo);
        }

        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            MethodInfo metodo = (MethodInfo)Java.Lang.Object.Valor(jmethod);
            object[] argumentos = metodo.GetParameters().Select((p, i) => Convert.ChangeType(parms[i].Valor, p.ParameterType)).ToArray();
            Java.Lang.Object retorno;
            try
            {
                retorno = (Java.Lang.Object)metodo.Invoke(Java.Lang.Object.Valor(jobject), argumentos);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            return retorno == null ? IntPtr.Zero : retorno.Handle;
        }
    }

    public struct JValue
    {
        private readonly long _valor;

        public JValue(int value) { _valor = value; }

        internal long Valor { get { return _valor; } }
    }
}
