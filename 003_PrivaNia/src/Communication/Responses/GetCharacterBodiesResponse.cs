/*
 * Carries the character bodies from the server. ResponseItems copies them as IDatabaseObject items
 * on every read and skips null entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetCharacterBodiesResponse : Response, IGetItemsResponse
    {
        public List<CharacterBodyPart> character_bodies;

        public List<IDatabaseObject> ResponseItems => character_bodies.OfType<IDatabaseObject>().ToList();
    }

}
