/*
 * Carries one asset from the server, read from the JSON key asset.
 */
using System;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetAssetResponse : Response
    {
        public Asset asset;
    }

}
