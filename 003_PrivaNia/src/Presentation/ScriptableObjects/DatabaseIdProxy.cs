/*
 * Asset holding database-to-app ID pairs, searched linearly in both directions.
 */
using System.Collections.Generic;

using UnityEngine;


namespace PrivaNia.Presentation.ScriptableObjects
{
    [CreateAssetMenu(fileName = "Database ID Proxy", menuName = "ScriptableObjects/Database ID Proxy")]
    public class DatabaseIdProxy : ScriptableObject
    {
        public List<IdRelation> Ids;

        public int GetAppIdFromDatabaseId(int databaseId)
        {
            var relation = Ids.Find(id => databaseId == id.DatabaseId);
            // Find returns the first matching pair, so with duplicate IDs the earliest entry wins;
            // -1 means no pair matched.
            return relation == null ? -1 : relation.AppId;
        }

        public int GetDatabaseIdFromAppId(int appId)
        {
            var relation = Ids.Find(id => appId == id.AppId);
            return relation == null ? -1 : relation.DatabaseId;
        }

    }

    [System.Serializable]
    public class IdRelation
    {
        public int DatabaseId;
        public int AppId;
    }
}
