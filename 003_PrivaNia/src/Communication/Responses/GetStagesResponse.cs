/*
 * Response that holds a list of stages. Every read of ResponseItems builds a new list of those
 * stages typed as IDatabaseObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetStagesResponse : Response,IGetItemsResponse
    {
        public List<Stage> stages;
        public List<IDatabaseObject> ResponseItems => stages.OfType<IDatabaseObject>().ToList();
    }
}
