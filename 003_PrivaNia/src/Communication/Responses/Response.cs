/*
 * Base type for every response, adding a success flag and a message.
 */
namespace PrivaNia.Communication.Responses
{
    public abstract class Response
    {
        public bool success;
        public string message;
    }
}
