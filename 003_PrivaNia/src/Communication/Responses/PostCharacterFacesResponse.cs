/*
 * Carries the character face that the server returns for a POST, under the key character_face.
 */
using PrivaNia.Communication.Model;
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class PostCharacterFacesResponse : Response
    {
        public CharacterBodyPart character_face;
    }

}
