using System;
using Android.OS;
using System.Threading;
using System.Collections.Generic;

namespace System.Landix
{
    /// <summary>
    /// Classe Base para ser implementada nas tarefas da aplicação que rodarão em segundo plano
    /// </summary>
    /// <typeparam name="TParams">Entrada de dados para a tarefa</typeparam>
    /// <typeparam name="TProgress">Progresso do carregamento de tarefa</typeparam>
    /// <typeparam name="TResult">Resultado da tarefa</typeparam>
    public abstract class Ldx_AsyncTask<TParams, TProgress, TResult>
    {
        /// <summary>
        /// Retorna se tarefa foi cancelada com o valor True
        /// </summary>
        public bool Cancelada
        {
            get
            {
                return _cancelada;
            }
        }

        /// <summary>
        /// Captured on Execute; Execute should be called on the UI thread so the Handler posts back
        /// to that looper.
        /// </summary>
        Thread _uiThread;
        Thread _threadExecucao;

        private List<Object> _objResult = new List<Object>();
        private List<Object> _objProgress = new List<Object>();

        //Lock deve ser utilizado quando algum valor for retirado da lista _objResult ou _objProgress
        private readonly Object _thisLock = new Object();

        Ldx_AsyncTaskHandler _handler;

        /// <summary>
        /// Método de inicialização da classe base.
        /// </summary>
        protected virtual TResult RunInBackground(TParams[] @params)
        {
            // Must be overridden; the base cast fails for any TResult other than object.
            return (TResult)new Object();
        }

        /// <summary>
        /// Método que executa na thread da interface gráfica da tela, chamado no início da execução da tarefa
        /// </summary>
        protected virtual void OnPreExecute() { }

        /// <summary>
        /// Método que executa na thread da interface gráfica da tela, chamado sempre que for utilizado o método PublishProgress
        /// </summary>
        protected virtual void OnProgressUpdate(TProgress values) { }

        /// <summary>
        /// Método que executa na thread da interface gráfica da tela, chamado no final da execução da tarefa
        /// São obtidos neste método o resultado, de tipo TResult, da tarefa assíncrona
        /// </summary>
        /// <param name="result">Resultado da tarefa</param>
        protected virtual void OnPostExecute(TResult result)
        {
            if (OnPosPostExecute != null)
            {
                OnPosPostExecute(this.ID, result);
            }
        }

        /// <summary>
        /// Método que executa em outra thread a tarefa programada
        /// </summary>
        public void Execute(params TParams[] @params)
        {
            //Thread principal da aplicação
            this._uiThread = Thread.CurrentThread;
            this._handler = new Ldx_AsyncTaskHandler(this);
            OnPreExecute();

            _threadExecucao = new Thread(() =>
                {
                    TResult asyncResult;
                    // RunInBackground holds the monitor of the thread object, which Pause waits on
                    // and Continue pulses.
                    try
                    {
                        lock (_threadExecucao)
                        {
                            asyncResult = RunInBackground(@params);
                        }
                    }
                    catch (ThreadInterruptedException)
                    {
                        // Tarefa cancelada num Pause: termina sem resultado
                        return;
                    }

                    lock (_thisLock)
                    {
                        // Results and progress are queued and taken FIFO by the handler, one
                        // message per item.
                        _objResult.Add(asyncResult);
                    }

                    Message msg = new Message();
                    msg.What = (int)ENB_AcaoAsyncTask.PostExecute;
                    _handler.SendMessage(msg);
                }
            );
            _threadExecucao.Start();
        }

        /// <summary>
        /// Adiciona algum objeto para ser lido no método progress
        /// </summary>
        protected void PublishProgress(TProgress progress)
        {
            lock (_thisLock)
            {
                _objProgress.Add(progress);
            }

            Message msg = new Message();
            msg.What = (int)ENB_AcaoAsyncTask.ProgressUpdate;
            _handler.SendMessage(msg);
        }

        /// <summary>
        /// Para tarefas cujo progresso é um object[]: os valores, um a um, como no AsyncTask do Android
        /// </summary>
        protected void PublishProgress(params object[] progress)
        {
            PublishProgress((TProgress)(object)progress);
        }

        /// <summary>
        /// Retorna o objeto que foi setado na mensagem
        /// </summary>
        /// <returns>Valor de passagem de progresso</returns>
        protected TProgress GetCurrentProgress()
        {
            Object result = new Object();

            lock (_thisLock)
            {
                if (_objProgress.Count > 0)
                {
                    result = _objProgress[0];
                    _objProgress.RemoveAt(0);
                }
            }
            // On an empty queue a bare Object is cast, which fails for any concrete TProgress.
            return (TProgress)result;
        }

        /// <summary>
        /// Retorna o objeto de resultado da tarefa
        /// </summary>
        /// <returns>Valor de passagem do resultado</returns>
        protected TResult GetCurrentResult()
        {
            Object result = new Object();

            lock (_thisLock)
            {
                if (_objResult.Count > 0)
                {
                    result = _objResult[0];
                    _objResult.RemoveAt(0);
                }
            }
            return (TResult)result;
        }

        public delegate void OnPosPostExecuteAsyncTask(Int32 idAsyncTask, Object result);
        public OnPosPostExecuteAsyncTask OnPosPostExecute;

        //Quebra o código da thread no ponto que for utilizado o método
        public void Pause()
        {
            // Call only from inside RunInBackground, where the monitor is held; it blocks until
            // Continue or Cancel pulses. It waits in steps, so a Cancel made while the worker still
            // held the monitor, and so could not pulse, is seen too.
            while (!_cancelada && !Monitor.Wait(this._threadExecucao, 100)) { }
            // After a Cancel the waiting thread ends itself on wake-up (Thread.Abort does not exist
            // on .NET: it throws PlatformNotSupportedException).
            if (_cancelada)
            {
                throw new ThreadInterruptedException();
            }
        }

        //Libera a thread de onde o método foi utilizado
        public void Continue()
        {
            // Waits for the monitor: a screen calls this right after the progress that the worker
            // publishes before its Pause, and the pulse must come once the worker waits.
            lock (this._threadExecucao)
            {
                Monitor.Pulse(this._threadExecucao);
            }
        }

        public void Sleep(int milisegundos)
        {
            Monitor.Wait(this._threadExecucao, milisegundos);
            this.Continue();
        }

        bool _cancelada = false;
        public int ID;

        /// <summary>
        /// Cancela a tarefa em execução
        /// </summary>
        public void Cancel()
        {
            // The flag is set before the pulse so the woken Pause sees it and aborts.
            this._cancelada = true;
            // A running worker holds the monitor and is not waiting, so there is nothing to pulse;
            // its next Pause sees the flag.
            if (Monitor.TryEnter(this._threadExecucao))
            {
                try
                {
                    Monitor.Pulse(this._threadExecucao);
                }
                finally
                {
                    Monitor.Exit(this._threadExecucao);
                }
            }
        }

        private class Ldx_AsyncTaskHandler : Handler
        {
            private Ldx_AsyncTask<TParams, TProgress, TResult> _asyncTask;
            public Ldx_AsyncTaskHandler(Ldx_AsyncTask<TParams, TProgress, TResult> asyncTask)
            {
                _asyncTask = asyncTask;
            }
            /// <summary>
            /// Runs on the looper of the thread that called Execute and dispatches each queued
            /// message to its callback.
            /// </summary>
            public override void HandleMessage(Message msg)
            {
                switch ((ENB_AcaoAsyncTask)msg.What)
                {
                    case ENB_AcaoAsyncTask.ProgressUpdate:
                        _asyncTask.OnProgressUpdate(_asyncTask.GetCurrentProgress());
                        break;
                    case ENB_AcaoAsyncTask.PostExecute:
                        _asyncTask.OnPostExecute(_asyncTask.GetCurrentResult());
                        break;
                }
            }
        }

        private enum ENB_AcaoAsyncTask
        {
            PreExecute = 0,
            ProgressUpdate = 1,
            PostExecute = 2
        }

        public enum ENB_TipoMsgAsyncTask
        {
            CONFIRMAR_SIM = 0,
            CONFIRMAR_NAO = 1,
            INFORMACAO_CANCELA = 2,
            INFORMACAO_CONTINUA = 3,
            ALERTA_CANCELA = 4,
            ALERTA_CONTINUA = 5,
            ERRO_CANCELA = 6,
            PERSONALIZADA_1 = 7,
            PERSONALIZADA_2 = 8,
            // Tipos que as telas de pedido publicam no progresso e tratam no OnProgressUpdate
            ERRO = 9,
            ERRO_TOAST = 10,
            ALERTA = 11,
            CONFIRMACAO = 12,
            PERGUNTA = 13,
            MENSAGEM = 14,
            MSG_WARNING = 15,
            MSG_ERROR = 16,
            MSG_REQUEST_PERMISSION = 17,
            ABERTURA_CAMPANHA_DESCONTO = 18,
            ABERTURA_TELA_CAMPANHA_DESCONTO = 19,
            ALTERACAO_CAMPANHA_DESCONTO = 20,
            ALTERACAO_POLITICA_COMERCIAL = 21,
            CONFIRMACAO_POLITICA_COMERCIAL = 22
        }

    }
}
