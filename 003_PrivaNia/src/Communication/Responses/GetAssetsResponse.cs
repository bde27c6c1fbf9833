/*
 * Carries a list of assets. ResponseItems rebuilds that list as IDatabaseObject items on every
 * read, skipping null entries and any entry that is not an IDatabaseObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetAssetsResponse : Response, IGetItemsResponse
    {
        public List<Asset> assets;

        public List<IDatabaseObject> ResponseItems => assets.OfType<IDatabaseObject>().ToList();
    }

}
