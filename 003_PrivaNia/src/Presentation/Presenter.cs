/*
 * Base presenter for one view. Construction stores the view and adds listeners; Dispose removes
 * them, then runs the OnDispose hook.
 */
using System;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Represents the link between a view and its backend classes(model + operations)
    /// </summary>
    public abstract class Presenter<V> : IDisposable where V : ISpecificView
    {
        protected readonly V view;

        /// <summary>
        /// AddViewListeners runs before a subclass constructor body, so fields assigned in that
        /// body are not yet set.
        /// </summary>
        public Presenter(V view)
        {
            this.view = view;
            AddViewListeners();
        }

        protected abstract void AddViewListeners();

        protected abstract void RemoveViewListeners();

        protected abstract void SetInitialScreen();

        public void Dispose()
        {
            RemoveViewListeners();
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
