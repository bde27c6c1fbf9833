/*
 * Wraps each server endpoint in a method that builds the URL from Endpoints.GetBasePath() and an
 * endpoint template, sends the request through RestClient, and reports back only through the
 * caller's callbacks. Success gives a typed response or nothing, and failure gives an Exception;
 * every callback is invoked with ?., so any of them may be null. Register and Login put the
 * returned token into RestClient.DefaultRequestHeaders, so calls made after one of them succeeds
 * carry it. Every update is sent as a POST with a _method field of PUT, either in a JSON body or
 * in a multipart form. Login and SearchActivity turn off HTTP exceptions and sort the outcome by
 * status code themselves.
 */
using System;
using UnityEngine;
using Proyecto26;
using PrivaNia.Communication.Model;
using PrivaNia.Common;
using PrivaNia.Communication.Responses;
using PrivaNia.Communication.Requests;

namespace PrivaNia.Communication
{
    /// <summary>
    /// Callers reach the instance through the Singleton base. The class keeps no fields of its own,
    /// and the only state shared between calls is RestClient's default headers.
    /// </summary>
    public class ServerCommunicationManager : Singleton<ServerCommunicationManager>
    {
        /// <summary>
        /// Builds the multipart form used both to create and to update a story character. Text
        /// fields are added only when they are non-empty, and part ids only when they are not -1,
        /// so -1 means "none chosen" and the field is left out. story_id, slot_index and
        /// character_contexture_id are always sent. Example: a request with name set, age empty and
        /// character_head_id -1 sends name but neither age nor character_head_id.
        /// </summary>
        private RequestHelper GetStoryCharactersRequestHelper(string url, StoryCharacterRequest storyCharacterRequest, int storyId, string method = "POST")
        {
            RequestHelper requestHelper = new RequestHelper();
            WWWForm formData = new WWWForm();
            // The callers always send this form with RestClient.Post, so any other verb has to
            // travel in the _method field. For POST itself, no such field is added.
            if (method != "POST") formData.AddField("_method", method);
            formData.AddField("story_id", storyId);

            if (!string.IsNullOrEmpty(storyCharacterRequest.name)) formData.AddField("name", storyCharacterRequest.name);
            if (!string.IsNullOrEmpty(storyCharacterRequest.age)) formData.AddField("age", storyCharacterRequest.age);
            if (!string.IsNullOrEmpty(storyCharacterRequest.likes)) formData.AddField("likes", storyCharacterRequest.likes);
            if (!string.IsNullOrEmpty(storyCharacterRequest.dislikes)) formData.AddField("dislikes", storyCharacterRequest.dislikes);
            if (!string.IsNullOrEmpty(storyCharacterRequest.other)) formData.AddField("other", storyCharacterRequest.other);
            formData.AddField("slot_index", storyCharacterRequest.slot_index);            
            formData.AddField("character_contexture_id", storyCharacterRequest.character_contexture_id);
            if (!(storyCharacterRequest.character_head_id == -1)) formData.AddField("character_head_id", storyCharacterRequest.character_head_id);
            if (!(storyCharacterRequest.character_face_id == -1)) formData.AddField("character_face_id", storyCharacterRequest.character_face_id);
            if (!(storyCharacterRequest.character_body_id == -1)) formData.AddField("character_body_id", storyCharacterRequest.character_body_id);
            if (!(storyCharacterRequest.character_expression_id == -1)) formData.AddField("character_expression_id", storyCharacterRequest.character_expression_id);
            if (!(storyCharacterRequest.asset_id == -1)) formData.AddField("asset_id", storyCharacterRequest.asset_id);
            if (!string.IsNullOrEmpty(storyCharacterRequest.skin_color)) formData.AddField("skin_color", storyCharacterRequest.skin_color);
            if (!string.IsNullOrEmpty(storyCharacterRequest.hair_color)) formData.AddField("hair_color", storyCharacterRequest.hair_color);
            // thumb and icon are attached under their given file names on every call, whatever the
            // other fields hold.
            formData.AddBinaryData("thumb", storyCharacterRequest.thumb, storyCharacterRequest.thumb_file_name);
            formData.AddBinaryData("icon", storyCharacterRequest.icon, storyCharacterRequest.icon_file_name);

            // No HTTP verb is set on the helper; the caller's RestClient method decides it.
            requestHelper.Uri = url;
            requestHelper.FormData = formData;

            return requestHelper;
        }

        // USER

        public void Register(string name, Action<UserRegisterResponse> output, Action<Exception> errorOutput)
        {
            var request = new RequestHelper
            {
                Uri = Endpoints.GetBasePath() + Endpoints.Auth.registerUrl,
                BodyString = JsonUtility.ToJson(new UserRegister { name = name }),
                Timeout = 10
            };

            // The request has a JSON body and a 10-second timeout. On failure, nothing is stored
            // and the message is logged before errorOutput runs.
            RestClient.Post<UserRegisterResponse>(request)
            .Then(res =>
            {
                // The token is stored before output runs, so the callback can already make
                // authorized calls. DefaultRequestHeaders is shared by every RestClient request,
                // so this replaces any token set by an earlier Register or Login.
                RestClient.DefaultRequestHeaders["Authorization"] = "Bearer " + res.register.access_token;
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                Debug.LogError(err.Message);
                errorOutput?.Invoke(err);                
            });
        }

        /// <summary>
        /// Logs in by name code. HTTP errors are not thrown here, so the status code decides the
        /// outcome: 200 stores the token and returns the response, 402 passes the raw body to
        /// errorCodeOutput, and any other status goes to errorOutput.
        /// </summary>
        public void Login(string nameCode, Action<UserLoginResponse> output, Action<string> errorCodeOutput, Action<Exception> errorOutput)
        {
            UserLogin userLogin = new UserLogin()
            {
                name_code = nameCode
            };

            // IgnoreHttpException keeps error statuses out of err, so they reach the status switch
            // below instead.
            var request = new RequestHelper
            {
                Uri = Endpoints.GetBasePath() + Endpoints.Auth.loginUrl,
                IgnoreHttpException = true,
                BodyString = JsonUtility.ToJson(userLogin),
                Timeout = 10
            };

            RestClient.Post(request, (err, res) =>
            {
                // With HTTP errors ignored, err covers failures of the request itself, such as a
                // lost connection or the 10-second timeout.
                if(err != null)
                {
                    Debug.LogError(err.Message);
                    errorOutput?.Invoke(err);
                    return;
                }

                switch(res.StatusCode)
                {
                    case 200:
                        // This callback form only gives the raw text, so the body is parsed here
                        // by hand. The token then replaces the shared Authorization header, as in
                        // Register.
                        UserLoginResponse response = JsonUtility.FromJson<UserLoginResponse>(res.Text);
                        RestClient.DefaultRequestHeaders["Authorization"] = "Bearer " + response.login.token;
                        output?.Invoke(response);
                        break;
                    case 402:
                        Debug.Log("ERROR: " + res.Error);
                        // errorCodeOutput gets the raw response text, not a parsed object, so the
                        // caller must read it itself.
                        errorCodeOutput?.Invoke(res.Text);
                        break;
                    default:
                        // Any other status, including other 4xx and 5xx codes, is wrapped in a new
                        // Exception carrying res.Error.
                        errorOutput?.Invoke(new Exception(res.Error));
                        break;
                }
            });
        }

        // ACTIVITY

        public void GetActivities(Action<GetActivitiesResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + Endpoints.Activities.activitiesUrl;

            // Like the other typed getters below, the promise form deserializes the body into the
            // response type. Any failure, an HTTP error status included, goes to errorOutput
            // without being logged.
            RestClient.Get<GetActivitiesResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void GetActivity(int activityId, Action<GetActivityResponse> output, Action<Exception> errorOutput)
        {
            // activityUrl is a format template, and activityId fills its placeholder. The same
            // pattern builds every id-based URL below.
            string url = Endpoints.GetBasePath() + string.Format(Endpoints.Activities.activityUrl, activityId);

            RestClient.Get<GetActivityResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        /// <summary>
        /// Looks up one activity by its exact code and hands back just that Activity. A result
        /// counts as found only when the first returned activity's code equals activityCode with a
        /// case-sensitive ordinal comparison. A null list, an empty list or a different first code
        /// goes to errorCodeOutput with the raw body, just like a 406.
        /// </summary>
        public void SearchActivity(string activityCode, Action<Activity> output, Action<string> errorCodeOutput, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + Endpoints.Activities.activitiesSearchUrl;

            // The code is escaped so that spaces and reserved characters stay one query value; for
            // example, "AB 1&2" becomes "AB%201%262".
            string urlParameters = "?filter_text=" + Uri.EscapeDataString(activityCode);

            RequestHelper requestHelper = new RequestHelper()
            {
                Uri = url + urlParameters,
                IgnoreHttpException = true
            };

            // HTTP errors are not thrown, so 200 and 406 are read here and any other status goes
            // to errorOutput.
            RestClient.Get(requestHelper, (err, res) =>
            {
                if(err == null)
                {
                    switch(res.StatusCode)
                    {
                        case 200:
                            GetActivitiesResponse response = JsonUtility.FromJson<GetActivitiesResponse>(res.Text);

                            // Only index 0 is checked. If the server lists the exact match second,
                            // for example [AB12, AB1] when searching for "AB1", the search is
                            // reported as not found.
                            if (response.activities != null && response.activities.Count > 0 && response.activities[0].code == activityCode)
                            {
                                output?.Invoke(response.activities[0]);
                            }
                            else
                            {
                                Debug.Log("ERROR: " + res.Error);
                                errorCodeOutput?.Invoke(res.Text);
                            }
                            break;
                        // A 406 is passed on as an expected answer: the raw body goes to
                        // errorCodeOutput instead of becoming an Exception.
                        case 406:
                            Debug.Log("ERROR: " + res.Error);
                            errorCodeOutput?.Invoke(res.Text);
                            break;
                        default:
                            errorOutput?.Invoke(new Exception(res.Error));
                            break;
                    }
                }
                else
                {
                    // This branch means the request itself failed rather than returning a status,
                    // so the error is logged and forwarded.
                    Debug.LogError(err.Message);
                    errorOutput?.Invoke(err);
                }
                
            });
        }

        // STORIES

        public void GetStories(Action<GetStoriesResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + Endpoints.Stories.storiesUrl;

            RestClient.Get<GetStoriesResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void GetStory(int storyID, Action<GetStoryResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + string.Format(Endpoints.Stories.storyUrl, storyID);

            RestClient.Get<GetStoryResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        /// <summary>
        /// activityId -1 means the story has no activity, so the plain StoryRequest is sent. Any
        /// other id switches to ActivityLinkedStoryRequest, which adds activity_id to the body.
        /// </summary>
        public void PostStory(string name, int activityId, Action<PostStoryResponse> output, Action<Exception> errorOutput)
        {
            StoryRequest storyRequest;
            if (activityId != -1)
            {
                storyRequest = new ActivityLinkedStoryRequest
                {
                    name = name,
                    activity_id = activityId
                };
            }
            else
            {
                storyRequest = new StoryRequest
                {
                    name = name
                };
            }

            // _method is set after the branch so that both request kinds carry it.
            // JsonUtility.ToJson writes the fields of the object's runtime type, which is why the
            // linked subtype's activity_id ends up in the JSON.
            storyRequest._method = "POST";
            string jsonBody = JsonUtility.ToJson(storyRequest);
            string url = Endpoints.GetBasePath() + Endpoints.Stories.storiesUrl;

            RestClient.Post<PostStoryResponse>(url, jsonBody)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        /// <summary>
        /// Renames a story by POSTing a StoryRequest with _method PUT to that story's URL. output
        /// receives no data, so a caller that needs the updated story must fetch it again with
        /// GetStory.
        /// </summary>
        public void PutStory(int storyId, string newName, Action output, Action<Exception> errorOutput)
        {
            StoryRequest storyRequest = new StoryRequest
            {
                _method = "PUT",
                name = newName
            };
            string jsonBody = JsonUtility.ToJson(storyRequest);
            string url = Endpoints.GetBasePath() + string.Format(Endpoints.Stories.storyUrl, storyId);

            RestClient.Post(url, jsonBody)
            .Then(res =>
            {
                output?.Invoke();
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void DeleteStory(int storyId, Action output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + string.Format(Endpoints.Stories.storyUrl, storyId);

            // Unlike the updates, deletion uses a real HTTP DELETE with no body.
            RestClient.Delete(url)
            .Then(res =>
            {
                output?.Invoke();
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        // STORY CHARACTERS

        public void PostStoryCharacter(StoryCharacterRequest storyCharacterRequest, int storyId, Action<PostStoryCharacterResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + Endpoints.StoryCharacters.storyCharactersUrl;

            // Goes through the shared form builder with POST, so no _method field is added.
            RequestHelper requestHelper = GetStoryCharactersRequestHelper(url, storyCharacterRequest, storyId, "POST");

            RestClient.Post<PostStoryCharacterResponse>(requestHelper)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                // The error is cast to RequestException so that the body the server sent with the
                // failure can be logged.
                Debug.Log((err as RequestException).Response);
                errorOutput?.Invoke(err);
            });
        }

        /// <summary>
        /// Updates a character at its own URL using the same form as creation. The builder adds
        /// _method PUT, and storyId is still sent as story_id. Fields that are empty or -1 are left
        /// out, following the builder's rules. output receives no data.
        /// </summary>
        public void PutStoryCharacter(int characterId, StoryCharacterRequest storyCharacterRequest, int storyId, Action output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + string.Format(Endpoints.StoryCharacters.storyCharacterUrl, characterId);

            RequestHelper requestHelper = GetStoryCharactersRequestHelper(url, storyCharacterRequest, storyId, "PUT");

            RestClient.Post(requestHelper)
            .Then(res =>
            {
                output?.Invoke();
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void DeleteStoryCharacter(int characterId, Action output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + string.Format(Endpoints.StoryCharacters.storyCharacterUrl, characterId);

            // A plain DELETE to the character's URL, so no story id is needed here.
            RestClient.Delete(url)
            .Then(res =>
            {
                output?.Invoke();
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void GetStoryCharacters(Action<GetStoryCharactersResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + Endpoints.StoryCharacters.storyCharactersUrl;

            RestClient.Get<GetStoryCharactersResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        // CHARACTER BODY

        public void GetCharacterBodies(Action<GetCharacterBodiesResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + Endpoints.CharacterBodies.characterBodiesUrl;

            // The list arrives as GetCharacterBodiesResponse, whose ResponseItems exposes it as
            // IDatabaseObject items; faces and heads below work the same way.
            RestClient.Get<GetCharacterBodiesResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        // CHARACTER FACE

        public void GetCharacterFaces(Action<GetCharacterFacesResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + Endpoints.CharacterFaces.characterFacesUrl;

            RestClient.Get<GetCharacterFacesResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        // CHARACTER HEAD

        public void GetCharacterHeads(Action<GetCharacterHeadsResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + Endpoints.CharacterHeads.characterHeadsUrl;

            RestClient.Get<GetCharacterHeadsResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        // STAGES

        public void GetStages(Action<GetStagesResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + Endpoints.Stages.stagesUrl;

            RestClient.Get<GetStagesResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        // ASSETS

        public void GetAssets(Action<GetAssetsResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + Endpoints.Assets.assetsUrl;

            RestClient.Get<GetAssetsResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void GetAsset(int assetId, Action<GetAssetResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + string.Format(Endpoints.Assets.assetUrl, assetId);

            RestClient.Get<GetAssetResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        // PHASE

        public void GetPhase(int phaseId, Action<GetPhaseResponse> output, Action<Exception> errorOutput)
        {
            // Here the base path and the template are joined first and the whole string is used as
            // the format, so phaseId still fills the template's placeholder.
            string url = string.Format(Endpoints.GetBasePath() + Endpoints.Phases.phaseUrl, phaseId);

            RestClient.Get<GetPhaseResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        /// <summary>
        /// Writes _method into the caller's PhaseRequest before serializing, so the object passed
        /// in is changed. After PostPhase it holds "POST" and after PutPhase it holds "PUT".
        /// Reusing one object for both calls works only because each call sets the field again.
        /// </summary>
        public void PostPhase(PhaseRequest phaseRequest, Action<PhaseResponse> output, Action<Exception> errorOutput)
        {
            phaseRequest._method = "POST";
            string jsonBody = JsonUtility.ToJson(phaseRequest);
            string url = Endpoints.GetBasePath() + Endpoints.Phases.phasesUrl;

            RestClient.Post<PhaseResponse>(url, jsonBody)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void PutPhase(int phaseId, PhaseRequest phaseRequest, Action<PhaseResponse> output, Action<Exception> errorOutput)
        {
            // Same mutation as PostPhase, but with PUT. The request is still sent as a POST, to
            // the phase's own URL, and is read as the same PhaseResponse type.
            phaseRequest._method = "PUT";
            string jsonBody = JsonUtility.ToJson(phaseRequest);
            string url = Endpoints.GetBasePath() + string.Format(Endpoints.Phases.phaseUrl, phaseId);

            RestClient.Post<PhaseResponse>(url, jsonBody)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        // PHASE IMAGE

        public void PostPhaseImage(int phaseId, byte[] image, string fileName, Action<PostPhaseImageResponse> output, Action<Exception> errorOutput)
        {
            WWWForm formData = new WWWForm();
            formData.AddField("phase_id", phaseId);
            // The file part is labelled image/png whatever bytes are passed in, and fileName is
            // sent exactly as given.
            formData.AddBinaryData("file", image, fileName, "image/png");

            RequestHelper requestHelper = new RequestHelper
            {
                Uri = Endpoints.GetBasePath() + Endpoints.PhasesImages.phasesImagesUrl,
                FormData = formData
            };

            RestClient.Post<PostPhaseImageResponse>(requestHelper)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void PutPhaseImage(int phaseImageId, int phaseId, byte[] image, string fileName, Action<PutPhaseImageResponse> output, Action<Exception> errorOutput)
        {
            WWWForm formData = new WWWForm();
            // Multipart counterpart of the JSON updates: _method PUT is a form field. The target
            // is the existing image's URL, and phase_id is still sent in the form.
            formData.AddField("_method", "PUT");
            formData.AddField("phase_id", phaseId);
            formData.AddBinaryData("file", image, fileName, "image/png");

            RequestHelper requestHelper = new RequestHelper
            {
                Uri = Endpoints.GetBasePath() + string.Format(Endpoints.PhasesImages.phaseImageUrl, phaseImageId),
                FormData = formData
            };

            RestClient.Post<PutPhaseImageResponse>(requestHelper)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        // STUDENT ACHIEVEMENTS

        public void GetStudentAchievements(Action<GetStudentAchievementsResponse> output, Action<Exception> errorOutput)
        {
            string url = Endpoints.GetBasePath() + Endpoints.StudentAchievements.studentAchievementsUrl;

            RestClient.Get<GetStudentAchievementsResponse>(url)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        public void PostStudentAchievement(int achievementId, Action<PostStudentAchievementResponse> output, Action<Exception> errorOutput)
        {
            // JsonUtility uses field names as keys, so the body carries the key archievement_id
            // exactly as the field is spelled.
            StudentAchievementRequest studentAchievementRequest = new StudentAchievementRequest
            {
                archievement_id = achievementId
            };

            string jsonBody = JsonUtility.ToJson(studentAchievementRequest);
            string url = Endpoints.GetBasePath() + Endpoints.StudentAchievements.studentAchievementsUrl;

            RestClient.Post<PostStudentAchievementResponse>(url, jsonBody)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }

        // STORIES OBJECTIVES

        public void PostStoryObjective(int storyId, int objectiveId, Action<PostStoryObjectiveResponse> output, Action<Exception> errorOutput)
        {
            // Both ids go in one JSON body to the collection URL, linking the objective to the
            // story.
            StoryObjectiveRequest storyObjectiveRequest = new StoryObjectiveRequest
            {
                story_id = storyId,
                objective_id = objectiveId
            };

            string jsonBody = JsonUtility.ToJson(storyObjectiveRequest);
            string url = Endpoints.GetBasePath() + Endpoints.StoryObjectives.storyObjectivesUrl;

            RestClient.Post<PostStoryObjectiveResponse>(url, jsonBody)
            .Then(res =>
            {
                output?.Invoke(res);
            })
            .Catch(err =>
            {
                errorOutput?.Invoke(err);
            });
        }
    }
}
