using System;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// A view that asks the navigator to show a confirmation.
    /// </summary>
    public interface IThrowConfirmationView
    {
        event Action<ConfirmationData> OnConfirmationThrown;
    }
}
