/*
 * Carries the character faces from the server. ResponseItems copies them as IDatabaseObject items
 * on every read and skips null entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetCharacterFacesResponse : Response, IGetItemsResponse
    {
        public List<CharacterBodyPart> character_faces;

        public List<IDatabaseObject> ResponseItems => character_faces.OfType<IDatabaseObject>().ToList();
    }

}
