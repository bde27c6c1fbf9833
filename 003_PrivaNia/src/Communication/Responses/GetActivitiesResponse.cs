/*
 * Carries the list of activities the server returns, read from the JSON key activities.
 */
using System;
using System.Collections.Generic;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetActivitiesResponse : Response
    {
        public List<Activity> activities;
    }

}
