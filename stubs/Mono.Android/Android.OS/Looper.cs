// Stand-in for the Android host (Mono.Android): Android.OS.Looper, the message queue of the UI thread. Nothing runs
// it by itself: the start's loop and the tests drain it with ProcessaPendentes or AguardaMensagem, on the thread
// that is the UI thread from then on.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public class Looper : Java.Lang.Object
    {
        internal class Item
        {
            internal Handler Alvo;
            internal Message Mensagem;
            internal DateTime Quando;
        }

        private static readonly Looper _principal = new Looper();

        internal readonly List<Item> _fila = new List<Item>();

        private Looper() { Thread = Thread.CurrentThread; }

        public static Looper MainLooper { get { return _principal; } }

        public Thread Thread { get; private set; }

        public static Looper MyLooper()
        {
            return Thread.CurrentThread == _principal.Thread ? _principal : null;
        }

        // Queued by due time; messages due at the same time keep their order.
        internal void Enfileira(Handler alvo, Message mensagem, long atrasoMs)
        {
            var item = new Item { Alvo = alvo, Mensagem = mensagem, Quando = DateTime.UtcNow.AddMilliseconds(atrasoMs) };
            lock (_fila)
            {
                int i = _fila.Count;
                while (i > 0 && _fila[i - 1].Quando > item.Quando)
                    i--;
                _fila.Insert(i, item);
                Monitor.PulseAll(_fila);
            }
        }

        private Item ProximoVencido()
        {
            lock (_fila)
            {
                if (_fila.Count == 0 || _fila[0].Quando > DateTime.UtcNow)
                    return null;
                Item item = _fila[0];
                _fila.RemoveAt(0);
                return item;
            }
        }

        /// <summary>
        /// Runs, on the calling thread, every message that is due, also those posted meanwhile;
        /// returns how many ran.
        /// </summary>
        public int ProcessaPendentes()
        {
            Thread = Thread.CurrentThread;
            int quantidade = 0;
            Item item;
            while ((item = ProximoVencido()) != null)
            {
                item.Alvo.DispatchMessage(item.Mensagem);
                quantidade++;
            }
            return quantidade;
        }

        /// <summary>
        /// Waits up to the given time for a message to be due and runs it on the calling thread;
        /// false when none came.
        /// </summary>
        public bool AguardaMensagem(int milissegundos)
        {
            Thread = Thread.CurrentThread;
            DateTime limite = DateTime.UtcNow.AddMilliseconds(milissegundos);
            while (true)
            {
                Item item = ProximoVencido();
                if (item != null)
                {
                    item.Alvo.DispatchMessage(item.Mensagem);
                    return true;
                }
                lock (_fila)
                {
                    DateTime agora = DateTime.UtcNow;
                    if (agora >= limite)
                        return false;
                    DateTime acorda = _fila.Count > 0 && _fila[0].Quando < limite ? _fila[0].Quando : limite;
                    Monitor.Wait(_fila, acorda > agora ? acorda - agora : TimeSpan.Zero);
                }
            }
        }
    }
}
