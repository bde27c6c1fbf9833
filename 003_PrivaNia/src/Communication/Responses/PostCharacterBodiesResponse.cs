/*
 * Carries the character body that the server returns for a POST, under the key character_body.
 */
using PrivaNia.Communication.Model;
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class PostCharacterBodiesResponse : Response
    {
        public CharacterBodyPart character_body;
    }

}
