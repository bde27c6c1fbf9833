/*
 * Carries the list of phase images. Unlike the other responses here, it does not derive from
 * Response.
 */
using PrivaNia.Communication.Model;
using System;
using System.Collections.Generic;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetPhasesImagesResponse
    {
        public List<PhaseImage> phases_images;
    }

}
