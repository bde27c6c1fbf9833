// Stand-in for the app's server: the HTTP API that the game's ServerCommunicationManager calls
// (register and login, activities and their search by code, stories, phases and their images, story
// characters, the character parts, stages and assets, objectives, student achievements, and the
// exports a browser opens). It runs in-process on 127.0.0.1, keeps what is posted in memory, and
// serves the activities and the other fixed lists from a JSON data file given to it:
//   { "activities": [...], "stages": [...], "assets": [...], "character_bodies": [...],
//     "character_faces": [...], "character_heads": [...], "character_expressions": [...],
//     "achievements": [...] }
// Every array is optional and holds objects with the fields of the game's model (Activity, Stage,
// Asset, CharacterBodyPart, StudentAchievement), each with an "id"; a file holding only an array is
// taken as the activities. Replies are JSON with the model classes' exact snake_case keys and extend
// {"success":true,"message":...}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PrivaNia.Stubs
{
    public sealed class AppServer : IDisposable
    {
        /// <summary>The fixed lists a data file may hold, under these keys.</summary>
        private static readonly string[] Catalogs =
            { "activities", "stages", "assets", "character_bodies", "character_faces", "character_heads", "character_expressions", "achievements" };

        // The fields of the request and model classes, in their order.
        private static readonly string[] PhaseNumbers = { "stage_id", "music_asset_id", "phase_status_id", "order", "stage_position_x", "is_finished", "is_day" };
        private static readonly string[] PhaseTexts = { "text", "annotations", "key_words" };
        private static readonly string[] PhaseAssetKeys = { "asset_id", "rotation", "scale", "horizontal_flip", "vertical_flip", "position_x", "position_y", "position_z" };
        private static readonly string[] PhaseCharacterKeys =
        {
            "id", "story_character_id", "expression_id", "position_x", "position_y", "scale", "rotation", "horizontal_flip", "is_hidden",
            "left_hand_position_x", "left_hand_position_y", "left_hand_rotation", "right_hand_position_x", "right_hand_position_y", "right_hand_rotation",
            "left_foot_position_x", "left_foot_position_y", "left_foot_rotation", "right_foot_position_x", "right_foot_position_y", "right_foot_rotation",
        };
        private static readonly string[] CharacterTexts = { "name", "age", "likes", "dislikes", "other", "skin_color", "hair_color", "slot_index" };
        private static readonly string[] CharacterIds =
            { "character_contexture_id", "character_face_id", "character_head_id", "character_body_id", "character_expression_id", "asset_id" };

        private static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private sealed class User { public int Id, Code; public string Name, NameCode; public readonly List<int> Achievements = new List<int>(); }
        private sealed class Story { public int Id; public User Owner; public string Name; public int? ActivityId; }
        private sealed class Phase { public int Id, StoryId; public JsonObject Fields = new JsonObject(); }
        private sealed class PhaseImage { public int Id, PhaseId; public string FileUrl; }
        private sealed class Character
        {
            public int Id, StoryId;
            public string ThumbUrl, IconUrl;
            public readonly Dictionary<string, string> Texts = new Dictionary<string, string>();
            public readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        }
        private sealed class Objective { public int Id, StoryId, ObjectiveId; public string CreatedAt; }
        private sealed class Reply { public int Status = 200; public string ContentType = "application/json; charset=utf-8"; public byte[] Body; public string FileName; }
        private sealed class Route { public string Method; public Regex Path; public bool NeedsUser; public Func<Request, User, Reply> Handle; }

        private readonly object gate = new object();
        private readonly HttpListener listener;
        private readonly List<Route> routes = new List<Route>();
        private readonly Dictionary<string, JsonArray> catalogs = new Dictionary<string, JsonArray>();
        private readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        private readonly Dictionary<string, User> usersByNameCode = new Dictionary<string, User>();
        private readonly Dictionary<int, Story> stories = new Dictionary<int, Story>();
        private readonly Dictionary<int, Phase> phases = new Dictionary<int, Phase>();
        private readonly Dictionary<int, PhaseImage> images = new Dictionary<int, PhaseImage>();
        private readonly Dictionary<int, Character> characters = new Dictionary<int, Character>();
        private readonly Dictionary<int, Objective> objectives = new Dictionary<int, Objective>();
        private readonly Dictionary<string, Upload> files = new Dictionary<string, Upload>();
        private int lastStory, lastPhase, lastPlacement, lastImage, lastCharacter, lastObjective, lastFile; // ids, one series per table
        private volatile bool stopped;

        /// <summary>"http://127.0.0.1:PORT", with no slash at the end: the base path the game's client is given.</summary>
        public string Url { get; }

        private int Port { get; }

        /// <summary>
        /// Starts serving on 127.0.0.1 at port (0 picks a free one), with the lists of dataFile (null:
        /// all lists empty). Requests are answered on pool threads until Dispose.
        /// </summary>
        public AppServer(int port, string dataFile)
        {
            if (dataFile != null) LoadData(File.ReadAllText(dataFile));
            foreach (string name in Catalogs)
                if (!catalogs.ContainsKey(name)) catalogs[name] = new JsonArray();
            MapRoutes();

            for (int attempt = 0; ; attempt++)
            {
                int chosen = port != 0 ? port : FreePort();
                var candidate = new HttpListener();
                candidate.Prefixes.Add("http://127.0.0.1:" + chosen + "/");
                try
                {
                    candidate.Start();
                    listener = candidate;
                    Port = chosen;
                    break;
                }
                catch (HttpListenerException) when (port == 0 && attempt < 20)
                {
                    candidate.Close(); // taken between the probe and the start: try another
                }
            }
            Url = "http://127.0.0.1:" + Port;
            Task.Run(AcceptLoop);
        }

        public void Dispose()
        {
            stopped = true;
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void LoadData(string text)
        {
            JsonNode root = JsonNode.Parse(text, null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            if (root is JsonArray onlyActivities)
            {
                catalogs["activities"] = onlyActivities;
                return;
            }
            if (root is not JsonObject data) throw new FormatException("the data file must hold a JSON object or an array of activities");
            foreach (string name in Catalogs)
                if (data[name] != null)
                    catalogs[name] = data[name] as JsonArray ?? throw new FormatException("\"" + name + "\" in the data file must be an array");
        }

        // ---- HTTP ----

        private async Task AcceptLoop()
        {
            while (!stopped)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) when (stopped) { return; }
                catch (HttpListenerException) { continue; }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                reply = Dispatch(Request.Read(context.Request));
            }
            catch (Exception e) when (e is FormatException || e is JsonException || e is InvalidOperationException)
            {
                reply = Fail(400, "Bad request: " + e.Message);
            }
            catch (Exception e)
            {
                reply = Fail(500, "Server error: " + e.Message);
            }
            try
            {
                HttpListenerResponse response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                if (reply.FileName != null) response.AddHeader("Content-Disposition", "attachment; filename=\"" + reply.FileName + "\"");
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.Close();
            }
            catch (Exception) { } // the client went away
        }

        private Reply Dispatch(Request request)
        {
            bool pathKnown = false;
            foreach (Route route in routes)
            {
                Match match = route.Path.Match(request.Path.TrimEnd('/'));
                if (!match.Success) continue;
                pathKnown = true;
                if (route.Method != request.Method) continue;
                request.Match = match;
                lock (gate)
                {
                    User user = null;
                    if (route.NeedsUser && (request.Token == null || !tokens.TryGetValue(request.Token, out user)))
                        return Fail(401, "Unauthenticated.");
                    return route.Handle(request, user);
                }
            }
            return pathKnown ? Fail(405, "Method not allowed.") : Fail(404, "Not found.");
        }

        private static Reply Ok(string message, string key = null, JsonNode value = null)
        {
            var body = new JsonObject { ["success"] = true, ["message"] = message };
            if (key != null) body[key] = value;
            return new Reply { Body = Encoding.UTF8.GetBytes(body.ToJsonString(JsonOut)) };
        }

        private static Reply Fail(int status, string message)
        {
            var body = new JsonObject { ["success"] = false, ["message"] = message };
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(body.ToJsonString(JsonOut)) };
        }

        // ---- Routes ----

        private void Map(string method, string path, bool needsUser, Func<Request, User, Reply> handle) =>
            routes.Add(new Route { Method = method, Path = new Regex("^" + path.Replace("{id}", @"(?<id>\d+)") + "$"), NeedsUser = needsUser, Handle = handle });

        private void MapRoutes()
        {
            // Open: sign-up and sign-in, the fixed lists (the game searches an activity without
            // having signed in to this server), and what a browser or an image loader fetches.
            Map("POST", "/api/register", false, Register);
            Map("POST", "/api/login", false, Login);
            Map("GET", "/api/activities", false, (r, u) => Ok("Activities.", "activities", catalogs["activities"].DeepClone()));
            Map("GET", "/api/activities/{id}", false, (r, u) => Found("activities", r.Id, "activity"));
            Map("GET", "/api/activities_search", false, SearchActivity);
            foreach (string name in new[] { "stages", "assets", "character_bodies", "character_faces", "character_heads", "character_expressions" })
                Map("GET", "/api/" + name, false, (r, u) => Ok("Listed.", name, catalogs[name].DeepClone()));
            Map("GET", "/api/assets/{id}", false, (r, u) => Found("assets", r.Id, "asset"));
            Map("GET", "/api/stories/{id}/zip", false, ExportZip);
            Map("GET", "/api/stories/{id}/pdf", false, ExportStoryText);
            Map("GET", "/api/story_characters/{id}/pdf", false, ExportCharacterSheets);
            Map("GET", "/files/(?<name>[^/]+)", false, ServeFile);

            // A signed-in user's own records: "Authorization: Bearer <token>".
            Map("GET", "/api/stories", true, (r, u) => Ok("Stories.", "stories", new JsonArray(StoriesOf(u).Select(s => (JsonNode)StoryJson(s)).ToArray())));
            Map("POST", "/api/stories", true, PostStory);
            Map("GET", "/api/stories/{id}", true, (r, u) => Owned(stories, r.Id, u) is Story s ? Ok("Story.", "story", StoryJson(s)) : Fail(404, "Story not found."));
            Map("PUT", "/api/stories/{id}", true, PutStory);
            Map("DELETE", "/api/stories/{id}", true, DeleteStory);
            Map("GET", "/api/story_characters", true, (r, u) => Ok("Story characters.", "story_characters",
                new JsonArray(characters.Values.Where(c => stories[c.StoryId].Owner == u).OrderBy(c => c.Id).Select(c => (JsonNode)CharacterJson(c)).ToArray())));
            Map("POST", "/api/story_characters", true, (r, u) => SaveCharacter(r, u, null));
            Map("PUT", "/api/story_characters/{id}", true, (r, u) => Owned(characters, r.Id, u) is Character c ? SaveCharacter(r, u, c) : Fail(404, "Story character not found."));
            Map("DELETE", "/api/story_characters/{id}", true, DeleteCharacter);
            Map("GET", "/api/phases/{id}", true, (r, u) => Owned(phases, r.Id, u) is Phase p ? Ok("Phase.", "phase", PhaseJson(p)) : Fail(404, "Phase not found."));
            Map("POST", "/api/phases", true, (r, u) => SavePhase(r, u, null));
            Map("PUT", "/api/phases/{id}", true, (r, u) => Owned(phases, r.Id, u) is Phase p ? SavePhase(r, u, p) : Fail(404, "Phase not found."));
            Map("POST", "/api/phase_images", true, (r, u) => SavePhaseImage(r, u, null));
            Map("PUT", "/api/phase_images/{id}", true, (r, u) => Owned(images, r.Id, u) is PhaseImage i ? SavePhaseImage(r, u, i) : Fail(404, "Phase image not found."));
            Map("GET", "/api/student_archievements", true, (r, u) => Ok("Achievements.", "achievements",
                new JsonArray(u.Achievements.Select(id => (JsonNode)Find("achievements", id)).ToArray())));
            Map("POST", "/api/student_archievements", true, PostAchievement);
            Map("POST", "/api/story_objectives", true, PostObjective);
        }

        // ---- Users ----

        private Reply Register(Request r, User none)
        {
            string name = r.Text("name")?.Trim();
            if (string.IsNullOrEmpty(name)) return Fail(422, "The name field is required.");

            // The name code is the name's plain lower-case letters and a four-digit code, unique.
            string letters = new string(name.Normalize(NormalizationForm.FormD).ToLowerInvariant().Where(ch => ch >= 'a' && ch <= 'z').ToArray());
            if (letters.Length == 0) letters = "user";
            int code;
            do code = RandomNumberGenerator.GetInt32(1000, 10000);
            while (usersByNameCode.ContainsKey(letters + code));

            var user = new User { Id = usersByNameCode.Count + 1, Name = name, Code = code, NameCode = letters + code };
            usersByNameCode[user.NameCode] = user;
            string token = NewToken(user);
            return Ok("User registered.", "register", new JsonObject
            {
                ["access_token"] = token, ["name"] = user.Name, ["id"] = user.Id,
                ["name_code"] = user.NameCode, ["code"] = user.Code, ["credential"] = user.NameCode,
            });
        }

        private Reply Login(Request r, User none)
        {
            string nameCode = r.Text("name_code")?.Trim().ToLowerInvariant();
            if (string.IsNullOrEmpty(nameCode) || !usersByNameCode.TryGetValue(nameCode, out User user))
                return Fail(402, "The credential does not belong to any user.");
            return Ok("User logged in.", "login", new JsonObject { ["token"] = NewToken(user), ["name"] = user.Name });
        }

        private string NewToken(User user)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
            tokens[token] = user;
            return token;
        }

        // ---- Fixed lists ----

        /// <summary>The item of a data file list with this id, as a copy; null when there is none.</summary>
        private JsonObject Find(string catalog, int id) =>
            catalogs[catalog].OfType<JsonObject>().FirstOrDefault(o => o["id"] is JsonValue v && v.TryGetValue(out int i) && i == id)?.DeepClone() as JsonObject;

        /// <summary>A list item that a record points to: the item, {"id":n} when the data file lacks it, null when unset.</summary>
        private JsonObject Reference(string catalog, int? id) =>
            id == null ? null : Find(catalog, id.Value) ?? new JsonObject { ["id"] = id.Value };

        private Reply Found(string catalog, int id, string key) =>
            Find(catalog, id) is JsonObject item ? Ok("Found.", key, item) : Fail(404, "Not found.");

        private Reply SearchActivity(Request r, User none)
        {
            string code = r.Query["filter_text"];
            JsonNode[] matches = catalogs["activities"].OfType<JsonObject>()
                .Where(a => !string.IsNullOrEmpty(code) && a["code"] is JsonValue v && v.TryGetValue(out string c) && c == code)
                .Select(a => a.DeepClone()).ToArray();
            return matches.Length == 0 ? Fail(406, "No activity has the code \"" + code + "\".") : Ok("Activities.", "activities", new JsonArray(matches));
        }

        // ---- Stories ----

        /// <summary>The record under id when it belongs to a story of user; otherwise null.</summary>
        private T Owned<T>(Dictionary<int, T> table, int id, User user) where T : class
        {
            if (!table.TryGetValue(id, out T record)) return null;
            int storyId = record switch
            {
                Story s => s.Id,
                Phase p => p.StoryId,
                PhaseImage i => phases[i.PhaseId].StoryId,
                Character c => c.StoryId,
                _ => throw new InvalidOperationException(),
            };
            return stories[storyId].Owner == user ? record : null;
        }

        private IEnumerable<Story> StoriesOf(User user) => stories.Values.Where(s => s.Owner == user).OrderBy(s => s.Id);

        private Reply PostStory(Request r, User user)
        {
            string name = r.Text("name");
            if (string.IsNullOrEmpty(name)) return Fail(422, "The name field is required.");
            int? activityId = r.Int("activity_id");
            if (r.Has("activity_id") && (activityId == null || Find("activities", activityId.Value) == null)) return Fail(404, "Activity not found.");
            var story = new Story { Id = ++lastStory, Owner = user, Name = name, ActivityId = activityId };
            stories[story.Id] = story;
            return Ok("Story created.", "story", StoryJson(story));
        }

        private Reply PutStory(Request r, User user)
        {
            if (Owned(stories, r.Id, user) is not Story story) return Fail(404, "Story not found.");
            if (!string.IsNullOrEmpty(r.Text("name"))) story.Name = r.Text("name");
            if (r.Has("activity_id"))
            {
                int? activityId = r.Int("activity_id");
                if (activityId == null || Find("activities", activityId.Value) == null) return Fail(404, "Activity not found.");
                story.ActivityId = activityId;
            }
            return Ok("Story updated.", "story", StoryJson(story));
        }

        private Reply DeleteStory(Request r, User user)
        {
            if (Owned(stories, r.Id, user) is not Story story) return Fail(404, "Story not found.");
            foreach (Phase phase in phases.Values.Where(p => p.StoryId == story.Id).ToList())
            {
                foreach (PhaseImage image in images.Values.Where(i => i.PhaseId == phase.Id).ToList()) images.Remove(image.Id);
                phases.Remove(phase.Id);
            }
            foreach (Character c in characters.Values.Where(c => c.StoryId == story.Id).ToList()) characters.Remove(c.Id);
            foreach (Objective o in objectives.Values.Where(o => o.StoryId == story.Id).ToList()) objectives.Remove(o.Id);
            stories.Remove(story.Id);
            return Ok("Story deleted.");
        }

        private JsonObject StoryJson(Story story)
        {
            List<Phase> storyPhases = phases.Values.Where(p => p.StoryId == story.Id).OrderBy(p => Number(p.Fields["order"])).ThenBy(p => p.Id).ToList();
            // The thumbnail is the image of the first stage that has one.
            string thumbnail = storyPhases.Select(p => ImagesOf(p).FirstOrDefault()?.FileUrl).FirstOrDefault(url => url != null);
            return new JsonObject
            {
                ["id"] = story.Id,
                ["thumbnail_url"] = thumbnail,
                ["name"] = story.Name,
                ["student"] = new JsonObject { ["id"] = story.Owner.Id, ["name"] = story.Owner.Name, ["name_code"] = story.Owner.NameCode },
                ["activity"] = story.ActivityId == null ? null : Find("activities", story.ActivityId.Value),
                ["story_phase"] = new JsonArray(storyPhases.Select(p => (JsonNode)PhaseJson(p)).ToArray()),
                ["story_characters"] = new JsonArray(characters.Values.Where(c => c.StoryId == story.Id).OrderBy(c => c.Id).Select(c => (JsonNode)CharacterJson(c)).ToArray()),
                ["story_objectives"] = new JsonArray(objectives.Values.Where(o => o.StoryId == story.Id).OrderBy(o => o.Id).Select(o => (JsonNode)ObjectiveJson(o)).ToArray()),
            };
        }

        // ---- Phases and their images ----

        private Reply SavePhase(Request r, User user, Phase phase)
        {
            if (phase == null || r.Has("story_id"))
            {
                int? storyId = r.Int("story_id");
                if (storyId == null || Owned(stories, storyId.Value, user) == null) return Fail(404, "Story not found.");
                if (phase == null)
                {
                    phase = new Phase { Id = ++lastPhase };
                    foreach (string key in PhaseNumbers) phase.Fields[key] = 0;
                    foreach (string key in PhaseTexts) phase.Fields[key] = null;
                    phase.Fields["assets"] = new JsonArray();
                    phase.Fields["characters"] = new JsonArray();
                    phases[phase.Id] = phase;
                }
                phase.StoryId = storyId.Value;
            }
            foreach (string key in PhaseNumbers.Concat(PhaseTexts))
                if (r.Json != null && r.Json.ContainsKey(key)) phase.Fields[key] = r.Json[key]?.DeepClone();
            if (r.Json?["assets"] is JsonArray assets)
                phase.Fields["assets"] = new JsonArray(assets.OfType<JsonObject>().Select(a => (JsonNode)Pick(a, PhaseAssetKeys)).ToArray());
            if (r.Json?["characters"] is JsonArray placed)
            {
                var kept = new JsonArray();
                foreach (JsonObject c in placed.OfType<JsonObject>())
                {
                    JsonObject copy = Pick(c, PhaseCharacterKeys);
                    if (Number(copy["id"]) <= 0) copy["id"] = ++lastPlacement; // a new placement gets its own id
                    kept.Add(copy);
                }
                phase.Fields["characters"] = kept;
            }
            return Ok("Phase saved.", "phase", PhaseJson(phase));
        }

        private static JsonObject Pick(JsonObject source, string[] keys)
        {
            var copy = new JsonObject();
            foreach (string key in keys) copy[key] = source.ContainsKey(key) ? source[key]?.DeepClone() : 0;
            return copy;
        }

        private static double Number(JsonNode node) => node is JsonValue v && v.TryGetValue(out double d) ? d : 0;

        private IEnumerable<PhaseImage> ImagesOf(Phase phase) => images.Values.Where(i => i.PhaseId == phase.Id).OrderBy(i => i.Id);

        private JsonObject PhaseJson(Phase phase)
        {
            JsonObject f = phase.Fields;
            return new JsonObject
            {
                ["id"] = phase.Id,
                ["story_id"] = phase.StoryId,
                ["stage"] = Reference("stages", (int)Number(f["stage_id"])),
                ["music_asset_id"] = f["music_asset_id"]?.DeepClone(),
                ["phase_status_id"] = f["phase_status_id"]?.DeepClone(),
                ["order"] = f["order"]?.DeepClone(),
                ["text"] = f["text"]?.DeepClone(),
                ["annotations"] = f["annotations"]?.DeepClone(),
                ["key_words"] = f["key_words"]?.DeepClone(),
                ["stage_position_x"] = f["stage_position_x"]?.DeepClone(),
                ["is_finished"] = f["is_finished"]?.DeepClone(),
                ["is_day"] = f["is_day"]?.DeepClone(),
                ["images"] = new JsonArray(ImagesOf(phase).Select(i => (JsonNode)ImageJson(i)).ToArray()),
                ["assets"] = f["assets"].DeepClone(),
                ["characters"] = f["characters"].DeepClone(),
            };
        }

        private static JsonObject ImageJson(PhaseImage image) => new JsonObject { ["id"] = image.Id, ["file_url"] = image.FileUrl };

        private Reply SavePhaseImage(Request r, User user, PhaseImage image)
        {
            int? phaseId = r.Int("phase_id");
            if ((image == null || phaseId != null) && (phaseId == null || Owned(phases, phaseId.Value, user) == null)) return Fail(404, "Phase not found.");
            string url = StoreFile(r.Files.GetValueOrDefault("file"), "phase_image.png");
            if (url == null) return Fail(422, "The file field is required.");
            bool created = image == null;
            if (created)
            {
                image = new PhaseImage { Id = ++lastImage };
                images[image.Id] = image;
            }
            if (phaseId != null) image.PhaseId = phaseId.Value;
            image.FileUrl = url;
            // The server's reply to an update carries the image under "asset", not "phase_image".
            return created ? Ok("Phase image saved.", "phase_image", ImageJson(image)) : Ok("Phase image updated.", "asset", ImageJson(image));
        }

        // ---- Story characters ----

        private Reply SaveCharacter(Request r, User user, Character character)
        {
            if (character == null)
            {
                int? storyId = r.Int("story_id");
                if (storyId == null || Owned(stories, storyId.Value, user) == null) return Fail(404, "Story not found.");
                character = new Character { Id = ++lastCharacter, StoryId = storyId.Value };
                characters[character.Id] = character;
            }
            // Fields left out of the form keep their value, as do the images when no bytes came.
            foreach (string key in CharacterTexts)
                if (r.Has(key)) character.Texts[key] = r.Text(key);
            foreach (string key in CharacterIds)
                if (r.Int(key) is int id) character.Ids[key] = id;
            character.ThumbUrl = StoreFile(r.Files.GetValueOrDefault("thumb"), "thumb.png") ?? character.ThumbUrl;
            character.IconUrl = StoreFile(r.Files.GetValueOrDefault("icon"), "icon.png") ?? character.IconUrl;
            return Ok(r.Method == "POST" ? "Story character created." : "Story character updated.", "story_character", CharacterJson(character));
        }

        private Reply DeleteCharacter(Request r, User user)
        {
            if (Owned(characters, r.Id, user) is not Character character) return Fail(404, "Story character not found.");
            characters.Remove(character.Id);
            return Ok("Story character deleted.");
        }

        private JsonObject CharacterJson(Character c)
        {
            string Text(string key) => c.Texts.GetValueOrDefault(key);
            int? Id(string key) => c.Ids.TryGetValue(key, out int id) ? id : null;
            return new JsonObject
            {
                ["id"] = c.Id,
                ["name"] = Text("name"), ["age"] = Text("age"), ["likes"] = Text("likes"), ["dislikes"] = Text("dislikes"), ["other"] = Text("other"),
                ["thumb_url"] = c.ThumbUrl, ["icon_url"] = c.IconUrl,
                ["skin_color"] = Text("skin_color"), ["hair_color"] = Text("hair_color"),
                ["slot_index"] = Text("slot_index"),
                ["asset"] = Reference("assets", Id("asset_id")),
                ["character_contexture_id"] = Id("character_contexture_id") ?? 0,
                ["character_face"] = Reference("character_faces", Id("character_face_id")),
                ["character_head"] = Reference("character_heads", Id("character_head_id")),
                ["character_body"] = Reference("character_bodies", Id("character_body_id")),
                ["character_expression"] = Reference("character_expressions", Id("character_expression_id")),
            };
        }

        // ---- Objectives and achievements ----

        private Reply PostObjective(Request r, User user)
        {
            int? storyId = r.Int("story_id"), objectiveId = r.Int("objective_id");
            if (storyId == null || Owned(stories, storyId.Value, user) == null) return Fail(404, "Story not found.");
            if (objectiveId == null) return Fail(422, "The objective_id field is required.");
            var objective = new Objective
            {
                Id = ++lastObjective, StoryId = storyId.Value, ObjectiveId = objectiveId.Value,
                CreatedAt = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff'Z'", CultureInfo.InvariantCulture),
            };
            objectives[objective.Id] = objective;
            // The server's reply carries the new record under "archievement".
            return Ok("Story objective saved.", "archievement", ObjectiveJson(objective));
        }

        private static JsonObject ObjectiveJson(Objective o) =>
            new JsonObject { ["id"] = o.Id, ["objective_id"] = o.ObjectiveId, ["story_id"] = o.StoryId, ["created_at"] = o.CreatedAt };

        private Reply PostAchievement(Request r, User user)
        {
            int? id = r.Int("archievement_id");
            JsonObject achievement = id == null ? null : Find("achievements", id.Value);
            if (achievement == null) return Fail(404, "Achievement not found.");
            if (!user.Achievements.Contains(id.Value)) user.Achievements.Add(id.Value);
            return Ok("Achievement unlocked.", "archievement", achievement);
        }

        // ---- Files and exports ----

        /// <summary>Keeps an uploaded file and gives the absolute URL it is served back at; null when no bytes came.</summary>
        private string StoreFile(Upload upload, string defaultName)
        {
            if (upload == null || upload.Bytes == null || upload.Bytes.Length == 0) return null;
            string name = string.IsNullOrEmpty(upload.FileName) ? defaultName : upload.FileName;
            name = new string(Path.GetFileName(name).Select(ch => char.IsAsciiLetterOrDigit(ch) || ch == '.' || ch == '-' || ch == '_' ? ch : '_').ToArray());
            string key = ++lastFile + "-" + name;
            files[key] = upload;
            return Url + "/files/" + key;
        }

        private Reply ServeFile(Request r, User none)
        {
            if (!files.TryGetValue(r.Match.Groups["name"].Value, out Upload file)) return Fail(404, "File not found.");
            return new Reply { Body = file.Bytes, ContentType = file.ContentType ?? "application/octet-stream" };
        }

        private static Reply FileReply(byte[] body, string contentType, string fileName) =>
            new Reply { Body = body, ContentType = contentType, FileName = fileName };

        /// <summary>The story as a zip: story.json and the files it points to.</summary>
        private Reply ExportZip(Request r, User none)
        {
            if (!stories.TryGetValue(r.Id, out Story story)) return Fail(404, "Story not found.");
            var memory = new MemoryStream();
            using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("story.json").Open()))
                    writer.Write(StoryJson(story).ToJsonString(new JsonSerializerOptions(JsonOut) { WriteIndented = true }));
                var urls = phases.Values.Where(p => p.StoryId == story.Id).SelectMany(ImagesOf).Select(i => i.FileUrl)
                    .Concat(characters.Values.Where(c => c.StoryId == story.Id).SelectMany(c => new[] { c.ThumbUrl, c.IconUrl }));
                foreach (string url in urls.Where(u => u != null))
                {
                    string key = url.Substring(url.LastIndexOf('/') + 1);
                    using Stream entry = zip.CreateEntry("files/" + key).Open();
                    entry.Write(files[key].Bytes);
                }
            }
            return FileReply(memory.ToArray(), "application/zip", "story_" + story.Id + ".zip");
        }

        /// <summary>The story's text, stage by stage, as a plain text document.</summary>
        private Reply ExportStoryText(Request r, User none)
        {
            if (!stories.TryGetValue(r.Id, out Story story)) return Fail(404, "Story not found.");
            var text = new StringBuilder(story.Name).Append('\n');
            foreach (JsonNode phase in StoryJson(story)["story_phase"].AsArray())
                text.Append("\nStage ").Append(phase["order"]?.ToJsonString()).Append('\n').Append((string)phase["text"] ?? "").Append('\n');
            return FileReply(Encoding.UTF8.GetBytes(text.ToString()), "text/plain; charset=utf-8", "story_" + story.Id + ".txt");
        }

        /// <summary>The sheets of a story's characters as a plain text document.</summary>
        private Reply ExportCharacterSheets(Request r, User none)
        {
            if (!stories.TryGetValue(r.Id, out Story story)) return Fail(404, "Story not found.");
            var text = new StringBuilder(story.Name).Append('\n');
            foreach (Character c in characters.Values.Where(c => c.StoryId == story.Id).OrderBy(c => c.Id))
            {
                text.Append('\n');
                foreach (string key in CharacterTexts) text.Append(key).Append(": ").Append(c.Texts.GetValueOrDefault(key)).Append('\n');
            }
            return FileReply(Encoding.UTF8.GetBytes(text.ToString()), "text/plain; charset=utf-8", "story_" + story.Id + "_characters.txt");
        }
    }
}
