/*
 * Checks that cancelling an Ldx_AsyncTask stops its background work at the next Pause call, and
 * that Cancel itself returns promptly. Each test task signals through ManualResetEventSlim fields:
 * one event when the worker reaches a known point, one set in a finally when the run ends, and a
 * flag set only if code after Pause runs. The test thread waits on these events with time limits,
 * so a stuck task fails an assertion instead of hanging the run.
 */
using System.Landix;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests.System
{
    // A fila da interface (Looper.MainLooper) é uma só: fora da coleção, estes testes a drenariam junto com os de telas
    [Collection("Conexao")]
    public class AsyncTaskTests
    {
        private class Tarefa : Ldx_AsyncTask<object, object, object>
        {
            public readonly ManualResetEventSlim Pausada = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Terminou = new ManualResetEventSlim();
            public bool Continuou;

            protected override object RunInBackground(object[] @params)
            {
                // The finally sets Terminou even when Pause does not return normally, so the test
                // can wait for the end of the run in either outcome.
                try
                {
                    Pausada.Set();
                    // Once Cancel has been called, the test expects execution not to get past this
                    // call, which leaves Continuou false.
                    Pause();
                    Continuou = true;
                    return null;
                }
                finally
                {
                    Terminou.Set();
                }
            }
        }

        [Fact]
        public void Cancel_EncerraATarefaPausadaSemSeguirAdiante()
        {
            Tarefa tarefa = new Tarefa();
            tarefa.Execute(null);
            Assert.True(tarefa.Pausada.Wait(5000));
            // Cancel is called only after Pausada is signalled, so the task is known to be inside
            // Pause.
            tarefa.Cancel();
            Assert.True(tarefa.Terminou.Wait(5000));
            Assert.False(tarefa.Continuou);
            Assert.True(tarefa.Cancelada);
        }

        private class TarefaOcupada : Ldx_AsyncTask<object, object, object>
        {
            public readonly ManualResetEventSlim Rodando = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Libera = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Terminou = new ManualResetEventSlim();
            public bool Continuou;

            protected override object RunInBackground(object[] @params)
            {
                try
                {
                    Rodando.Set();
                    // This wait has a limit: if Libera is never set, the worker still moves on
                    // after 5 seconds.
                    Libera.Wait(5000);
                    Pause();
                    Continuou = true;
                    return null;
                }
                finally
                {
                    Terminou.Set();
                }
            }
        }

        [Fact]
        public void Cancel_NaoPrendeATelaEnquantoATarefaTrabalha()
        {
            TarefaOcupada tarefa = new TarefaOcupada();
            tarefa.Execute(null);
            Assert.True(tarefa.Rodando.Wait(5000));
            // Cancel runs on another thread with a 2-second limit, so a Cancel that waits for the
            // busy worker fails the test instead of blocking it. Libera is set afterwards either
            // way, so the worker can reach Pause and stop.
            bool voltou = Task.Run(() => tarefa.Cancel()).Wait(2000);
            tarefa.Libera.Set();
            Assert.True(voltou);
            Assert.True(tarefa.Terminou.Wait(5000));
            Assert.False(tarefa.Continuou);
        }
    }
}
