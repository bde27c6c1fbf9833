/*
 * Carries character expressions, typed as CharacterBodyPart like heads and faces. ResponseItems
 * copies them as IDatabaseObject items on every read and skips null entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetCharacterExpressionsResponse : Response, IGetItemsResponse
    {
        public List<CharacterBodyPart> character_expressions;

        public List<IDatabaseObject> ResponseItems => character_expressions.OfType<IDatabaseObject>().ToList();
    }

}
