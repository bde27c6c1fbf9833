/*
 * Finds a ScriptableObject in a given list by converting the database id to an app id through the
 * proxy and comparing it with each entry's Id. It returns default when the list is null or when
 * nothing matches.
 */
using PrivaNia.Common;
using PrivaNia.Communication.Model;
using PrivaNia.Presentation.ScriptableObjects;
using System.Collections.Generic;
using UnityEngine;

namespace PrivaNia.DataHandling
{
    public class ContentFetcher<T> where T : ScriptableObject, IDatabaseObject
    {
        private readonly List<T> contentList;
        private readonly DatabaseIdProxy databaseIdProxy;

        public ContentFetcher(List<T> contentList, DatabaseIdProxy databaseIdProxy)
        {
            this.contentList = contentList;
            this.databaseIdProxy = databaseIdProxy;
        }

        public T FetchContent(int databaseId)
        {
            T content = default;
            if (contentList != null)
                content = contentList.Find(c => c.Id == databaseIdProxy.GetAppIdFromDatabaseId(databaseId));
            return content;
        }
    }
}
