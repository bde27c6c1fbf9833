/*
 * Manual test panel for the server calls: each public method reads comma-separated parameters from
 * its own input field, calls the matching ServerCommunicationManager.Instance method and routes
 * the outcome to shared handlers. Successful responses are pretty-printed as JSON, deletions get a
 * fixed message, and errors show their message; every outcome is both logged and written to the
 * one output text field, so it shows only the latest result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using PrivaNia.Communication;
using PrivaNia.Communication.Responses;

namespace PrivaNia.Tests
{
    public class CommunicationTest : MonoBehaviour
    {
        #region Variables

        [Header("Common")]
        [SerializeField]
        private Text outputTextField = null;

        [Header("Request Parameters Fields")]
        [SerializeField]
        private InputField registerParametersField = null;

        [SerializeField]
        private InputField loginParametersField = null;

        [SerializeField]
        private InputField getActivityParametersField = null;

        [SerializeField]
        private InputField postStoryParametersField = null;

        [SerializeField]
        private InputField deleteStoryParametersField = null;

        #endregion

        #region Methods

        /// <summary>
        /// Removes every space, then splits on commas, so " 12, 34" yields "12" and "34"; empty
        /// text yields one empty string, never an empty array.
        /// </summary>
        private string[] GetRequestParameters(string input)
        {
            return input.Replace(" ", string.Empty).Split(',');
        }

        /// <summary>
        /// Generic success handler, used once per response type; JsonUtility serializes only the
        /// serializable fields, and the true flag indents the output.
        /// </summary>
        private void OnSuccess<T>(T res) where T : class, new()
        {
            var json = JsonUtility.ToJson(res, true);

            Debug.Log(json);

            outputTextField.text = json;
        }

        /// <summary>
        /// Success callback for DeleteStory, which passes no response object.
        /// </summary>
        private void OnDeletion()
        {
            var message = "DELETE operation performed successfuly.";

            Debug.Log(message);

            outputTextField.text = message;
        }
        private void OnError(Exception err)
        {
            Debug.LogError(err.Message);

            outputTextField.text = err.Message;
        }

        /// <summary>
        /// Error handler for callbacks that give a message string instead of an exception; only
        /// Login takes one.
        /// </summary>
        private void OnErrorString(string err)
        {
            Debug.LogError(err);

            outputTextField.text = err;
        }

        public void Register()
        {
            string[] parameters = GetRequestParameters(registerParametersField.text);

            string email = parameters[0];

            // Only the first parameter is used; any further comma-separated values are ignored.
            ServerCommunicationManager.Instance.Register(email, OnSuccess<UserRegisterResponse>, OnError);
        }

        public void Login()
        {
            string[] parameters = GetRequestParameters(loginParametersField.text);

            string email = parameters[0];

            // Login gets both error handlers, one for string messages and one for exceptions.
            ServerCommunicationManager.Instance.Login(email, OnSuccess<UserLoginResponse>, OnErrorString, OnError);
        }

        public void GetActivities()
        {
            ServerCommunicationManager.Instance.GetActivities(OnSuccess<GetActivitiesResponse>, OnError);
        }

        public void GetActivity()
        {
            string[] parameters = GetRequestParameters(getActivityParametersField.text);

            // Convert.ToInt32 throws FormatException when the first parameter is not an integer,
            // empty input included, before any request is made.
            int id = Convert.ToInt32(parameters[0]);

            ServerCommunicationManager.Instance.GetActivity(id, OnSuccess<GetActivityResponse>, OnError);
        }

        public void GetStories()
        {
            ServerCommunicationManager.Instance.GetStories(OnSuccess<GetStoriesResponse>, OnError);
        }

        public void PostStory()
        {
            string[] parameters = GetRequestParameters(postStoryParametersField.text);

            string storyId = parameters.Length > 0 ?  parameters[0] : null;
            // Without a second parameter the story is linked to no activity (-1).
            int templateActivityId = parameters.Length > 1 ? Convert.ToInt32(parameters[1]) : -1;

            ServerCommunicationManager.Instance.PostStory(storyId, templateActivityId, OnSuccess<PostStoryResponse>, OnError);
        }

        public void DeleteStory()
        {
            string[] parameters = GetRequestParameters(deleteStoryParametersField.text);

            // Same integer parsing as GetActivity; the parsed id is all that is sent to
            // DeleteStory.
            int storyId = Convert.ToInt32(parameters[0]);

            ServerCommunicationManager.Instance.DeleteStory(storyId, OnDeletion, OnError);
        }

        public void GetStoryCharacters()
        {
            ServerCommunicationManager.Instance.GetStoryCharacters(OnSuccess<GetStoryCharactersResponse>, OnError);
        }

        public void GetCharacterBodies()
        {
            ServerCommunicationManager.Instance.GetCharacterBodies(OnSuccess<GetCharacterBodiesResponse>, OnError);
        }

        public void GetCharacterFaces()
        {
            ServerCommunicationManager.Instance.GetCharacterFaces(OnSuccess<GetCharacterFacesResponse>, OnError);
        }

        public void GetCharacterHeads()
        {
            ServerCommunicationManager.Instance.GetCharacterHeads(OnSuccess<GetCharacterHeadsResponse>, OnError);
        }

        public void GetStages()
        {
            ServerCommunicationManager.Instance.GetStages(OnSuccess<GetStagesResponse>, OnError);
        }
        #endregion
    }
}
