/*
 * Carries the character head that the server returns for a POST, under the key character_head.
 */
using PrivaNia.Communication.Model;
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class PostCharacterHeadsResponse : Response
    {
        public CharacterBodyPart character_head;
    }

}
