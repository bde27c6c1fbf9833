using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace PrivaNia.DataHandling.Offline
{
    /// <summary>
    /// Keeps the offline users in one JSON file at the top of the persistent data folder, beside
    /// the user folders. A user's name code is the name in plain lower-case letters and digits
    /// plus a four-digit code, unique among the users, so it can also name the user's folder.
    /// </summary>
    public class UserDatabaseController
    {
        private const string UsersFileName = "users";
        private const int MaxCodeAttempts = 1000;

        [Serializable]
        private class UserRecord
        {
            public string name;
            public int code;
            public string name_code;
        }

        [Serializable]
        private class UserDatabase
        {
            public List<UserRecord> users = new List<UserRecord>();
        }

        private readonly JsonFileWriter writer = new JsonFileWriter();
        private readonly JsonFileReader reader = new JsonFileReader();
        private readonly System.Random random = new System.Random();

        /// <summary>
        /// False when the name has no letter or digit to build a name code from, when no free
        /// code is found, or when the file cannot be written.
        /// </summary>
        public bool CreateUser(string name, out int code, out string nameCode)
        {
            code = 0;
            nameCode = null;

            string prefix = GetNameCodePrefix(name);
            if (prefix.Length == 0) return false;

            UserDatabase database = Load();

            for (int attempt = 0; attempt < MaxCodeAttempts && nameCode == null; attempt++)
            {
                int candidateCode = random.Next(1000, 10000);
                string candidate = prefix + candidateCode;
                if (database.users.Exists(user => user.name_code == candidate)) continue;

                code = candidateCode;
                nameCode = candidate;
            }

            if (nameCode == null) return false;

            database.users.Add(new UserRecord { name = name, code = code, name_code = nameCode });

            try
            {
                writer.WriteJson(JsonUtility.ToJson(database, true), Application.persistentDataPath, UsersFileName);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                Debug.LogError($"The users file could not be written: {exception.Message}");
                code = 0;
                nameCode = null;
                return false;
            }

            return true;
        }

        public bool UserExists(string nameCode, out string name)
        {
            UserRecord user = Load().users.Find(record => record.name_code == nameCode);
            name = user?.name;
            return user != null;
        }

        private UserDatabase Load()
        {
            string filePath = Path.Combine(Application.persistentDataPath, UsersFileName + ".json");
            if (!File.Exists(filePath)) return new UserDatabase();

            return JsonUtility.FromJson<UserDatabase>(reader.ReadJson(Application.persistentDataPath, UsersFileName)) ?? new UserDatabase();
        }

        /// <summary>
        /// The name's letters without accents, and its digits, in lower case: "José Luis" gives
        /// "joseluis".
        /// </summary>
        private static string GetNameCodePrefix(string name)
        {
            var prefix = new StringBuilder();
            if (name == null) return "";

            foreach (char character in name.Normalize(NormalizationForm.FormD))
            {
                char lower = char.ToLowerInvariant(character);
                if ((lower >= 'a' && lower <= 'z') || (lower >= '0' && lower <= '9')) prefix.Append(lower);
            }

            return prefix.ToString();
        }
    }
}
