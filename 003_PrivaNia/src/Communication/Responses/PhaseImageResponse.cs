/*
 * Responses for posting and for putting a phase image; the put response keeps the image in a field
 * named asset.
 */
using System;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class PostPhaseImageResponse : Response
    {
        public PhaseImage phase_image;
    }

    [Serializable]
    public class PutPhaseImageResponse : Response
    {
        public PhaseImage asset;
    }
}
