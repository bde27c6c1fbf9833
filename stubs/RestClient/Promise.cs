// Stand-in for RSG promises (the C# promise library that RestClient answers with): a promise is
// resolved or rejected once; a handler attached later runs at once. Then runs its action on the
// value and passes a rejection on; an exception thrown by a handler rejects the next promise, and
// Catch handles a rejection. A rejection that nothing handles is dropped, as in RSG.
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise<PromisedT>
    {
        IPromise Then(Action<PromisedT> onResolved);
    }

    public interface IPromise
    {
        IPromise Catch(Action<Exception> onRejected);
    }

    internal abstract class Settlement
    {
        private readonly List<Action> handlers = new List<Action>();
        protected bool Settled { get; private set; }
        protected Exception Error { get; private set; }

        protected void Settle(Exception error)
        {
            if (Settled) return;
            Settled = true;
            Error = error;
            var pending = handlers.ToArray();
            handlers.Clear();
            foreach (var handler in pending) handler();
        }

        protected void OnSettled(Action handler)
        {
            if (Settled) handler();
            else handlers.Add(handler);
        }

        public void Reject(Exception error) => Settle(error ?? new Exception("Rejected"));
    }

    internal sealed class Promise<PromisedT> : Settlement, IPromise<PromisedT>
    {
        private PromisedT value;

        public void Resolve(PromisedT resolved)
        {
            if (Settled) return;
            value = resolved;
            Settle(null);
        }

        public IPromise Then(Action<PromisedT> onResolved)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                if (Error != null) { next.Reject(Error); return; }
                try { onResolved?.Invoke(value); }
                catch (Exception e) { next.Reject(e); return; }
                next.Resolve();
            });
            return next;
        }
    }

    internal sealed class Promise : Settlement, IPromise
    {
        public void Resolve() => Settle(null);

        public IPromise Catch(Action<Exception> onRejected)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                if (Error == null) { next.Resolve(); return; }
                try { onRejected?.Invoke(Error); }
                catch (Exception e) { next.Reject(e); return; }
                next.Resolve();
            });
            return next;
        }
    }
}
