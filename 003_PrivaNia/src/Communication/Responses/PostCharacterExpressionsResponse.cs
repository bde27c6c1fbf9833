/*
 * Carries the character expression that the server returns for a POST, under the key
 * character_expression.
 */
using PrivaNia.Communication.Model;
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class PostCharacterExpressionsResponse : Response
    {
        public CharacterBodyPart character_expression;
    }

}
