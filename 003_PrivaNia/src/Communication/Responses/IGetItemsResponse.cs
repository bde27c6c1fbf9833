using System.Collections.Generic;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    /// <summary>
    /// A server reply listing database objects.
    /// </summary>
    public interface IGetItemsResponse
    {
        List<IDatabaseObject> ResponseItems { get; }
    }
}
