using System;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// A view with its own purpose: the navigator initializes it and routes its end message.
    /// </summary>
    public interface ISpecificView
    {
        event Action<Enum> OnFinished;

        void Initialize();
    }
}
