using System;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// A view that asks the navigator to show an error, with the parameters of its description.
    /// </summary>
    public interface IThrowErrorView
    {
        event Action<ErrorData, string[]> OnErrorThrown;
    }
}
