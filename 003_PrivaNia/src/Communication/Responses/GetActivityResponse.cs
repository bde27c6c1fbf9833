/*
 * Carries a single activity from the server, read from the JSON key activity.
 */
using System;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetActivityResponse : Response
    {
        public Activity activity;
    }

}
