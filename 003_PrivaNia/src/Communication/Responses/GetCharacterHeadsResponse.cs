/*
 * Carries the character heads from the server. ResponseItems copies them as IDatabaseObject items
 * on every read and skips null entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetCharacterHeadsResponse : Response, IGetItemsResponse
    {
        public List<CharacterBodyPart> character_heads;

        public List<IDatabaseObject> ResponseItems => character_heads.OfType<IDatabaseObject>().ToList();
    }

}
