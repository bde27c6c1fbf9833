using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrivaNia.DataHandling;
using PrivaNia.Presentation.ScriptableObjects;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

namespace PrivaNia.Example
{
    /// <summary>
    /// The program's content as the example has it: blank art, silent sounds, and a small library
    /// that the translation manager and the catalogs read. Each humanoid body type has two heads,
    /// faces and bodies; there are the six expressions, two scenarios (a Day and a Night one, each
    /// with its default music), four elements in two categories and three music tracks. Every item
    /// and content is registered with Addressables ("kind/id" and "kind/id/content"), and the
    /// database id of anything is its app id plus DatabaseIdOffset. The library is made on first use
    /// after each Host.Reset.
    /// </summary>
    public static partial class Content
    {
        public const int DatabaseIdOffset = 100;

        private static Library library;

        static Content()
        {
            Host.Resetting += () => library = null;
        }

        private static Library Current
        {
            get
            {
                if (library != null) return library;
                library = new Library();
                FleshOutStage();
                FleshOutCharacters();
                return library;
            }
        }

        // Where the stage's and the characters' own files add what their editors need to the blank
        // content (scenario prefabs, body rigs), once the library is made.
        static partial void FleshOutStage();
        static partial void FleshOutCharacters();

        /// <summary>The id that the saved stories (the database) give an app id of any kind.</summary>
        public static int DatabaseId(int appId) => appId + DatabaseIdOffset;

        /// <summary>Every item of that kind, in catalog order (e.g. Items&lt;ScenarioItemData&gt;()).</summary>
        public static IReadOnlyList<T> Items<T>() where T : ItemData => Current.Contents.Keys.OfType<T>().ToList();

        /// <summary>The heads, faces or bodies of one humanoid body type.</summary>
        public static IReadOnlyList<T> Items<T>(BodyType bodyType) where T : CharacterItemData
            => Items<T>().Where(item => Current.BodyTypes.TryGetValue(item, out var type) && type == bodyType).ToList();

        /// <summary>The content that the item's contentReference loads.</summary>
        public static T ContentOf<T>(ItemData item) where T : ScriptableObject => (T)Current.Contents[item];

        /// <summary>The lists of parts per humanoid body type, as the translation manager holds them.</summary>
        public static HumanoidHeadsDictionary HumanoidHeads => Current.Heads;
        public static HumanoidFacesDictionary HumanoidFaces => Current.Faces;
        public static HumanoidBodiesDictionary HumanoidBodies => Current.Bodies;

        /// <summary>A silent clip of the given length.</summary>
        public static AudioClip Clip(string name, float seconds)
        {
            const int frequency = 8000;
            var clip = AudioClip.Create(name, Math.Max(1, (int)(seconds * frequency)), 1, frequency, false);
            clip.name = name;
            return clip;
        }

        /// <summary>A blank sprite of the given size in pixels, its texture named as it is.</summary>
        public static Sprite Sprite(string name, int width = 8, int height = 8)
        {
            var texture = new Texture2D(width, height) { name = name };
            var sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>The translation manager's parts per body type and its database id proxies.</summary>
        public static void Fill(DatabaseTranslationManager translation)
        {
            Host.Set(translation, "humanoidHeadsDictionary", HumanoidHeads);
            Host.Set(translation, "humanoidFacesDictionary", HumanoidFaces);
            Host.Set(translation, "humanoidBodiesDictionary", HumanoidBodies);
            var appIds = new Dictionary<string, IEnumerable<int>>
            {
                { "bodyTypesDatabaseProxy", Enumerable.Range(0, (int)BodyType.COUNT) },
                { "headsDatabaseProxy", Items<CharacterHeadItemData>().Select(item => item.id) },
                { "facesDatabaseProxy", Items<CharacterFaceItemData>().Select(item => item.id) },
                { "bodiesDatabaseProxy", Items<CharacterBodyItemData>().Select(item => item.id) },
                { "expressionsDatabaseProxy", Items<CharacterExpressionItemData>().Select(item => item.id) },
                { "scenariosDatabaseProxy", Items<ScenarioItemData>().Select(item => item.id) },
                { "elementsDatabaseProxy", Items<ElementItemData>().Select(item => item.id) },
                { "musicDatabaseProxy", Items<MusicItemData>().Select(item => item.id) },
                { "localAchievementsDatabaseProxy", Enumerable.Range(0, StoryData.StagesCount * StoryData.LocalAchievementsPerStage) },
            };
            foreach (var pair in appIds)
            {
                var proxy = ScriptableObject.CreateInstance<DatabaseIdProxy>();
                proxy.name = pair.Key;
                proxy.Ids = pair.Value.Select(id => new IdRelation { AppId = id, DatabaseId = DatabaseId(id) }).ToList();
                Host.Set(translation, pair.Key, proxy);
            }
        }

        /// <summary>Fills a shared item list (scenarios, elements, music, expressions) with the library's items.</summary>
        public static void FillShared(Object asset)
        {
            switch (asset)
            {
                case ScenarioItemsDataList list: FillList(list); break;
                case ElementItemsDataList list: FillList(list); break;
                case MusicItemsDataList list: FillList(list); break;
                case CharacterExpressionItemDataList list: FillList(list); break;
            }
        }

        private static void FillList<T>(ItemList<T> list) where T : ItemData
            => list.items = Items<T>().Select(item => new AssetReference(Current.Keys[item])).ToList();

        /// <summary>
        /// What the content export copies, in the streaming assets' Standalone folder: the scenarios'
        /// pictures, the music, and the elements' pictures and sounds, named after their textures and clips.
        /// </summary>
        public static void WriteExportSources(string standaloneFolder)
        {
            foreach (var scenario in Items<ScenarioItemData>())
                WritePng(Path.Combine(standaloneFolder, "scenarios"), scenario.thumbnailSprite);
            foreach (var music in Items<MusicItemData>())
            {
                var clip = ContentOf<MusicContentData>(music).audioClip;
                SavWav.Save(Path.Combine(standaloneFolder, "audio", clip.name), clip);
            }
            foreach (var element in Items<ElementItemData>())
            {
                var content = ContentOf<ElementContentData>(element);
                WritePng(Path.Combine(standaloneFolder, "elements", "images"), content.fullSprite);
                SavWav.Save(Path.Combine(standaloneFolder, "elements", "sounds", content.sound.name), content.sound);
            }
        }

        private static void WritePng(string folder, Sprite sprite)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, sprite.texture.name + ".png"), sprite.texture.EncodeToPNG());
        }

        private sealed class Library
        {
            public readonly Dictionary<ItemData, ScriptableObject> Contents = new Dictionary<ItemData, ScriptableObject>();
            public readonly Dictionary<ItemData, string> Keys = new Dictionary<ItemData, string>();
            public readonly Dictionary<ItemData, BodyType> BodyTypes = new Dictionary<ItemData, BodyType>();
            public readonly HumanoidHeadsDictionary Heads = new HumanoidHeadsDictionary();
            public readonly HumanoidFacesDictionary Faces = new HumanoidFacesDictionary();
            public readonly HumanoidBodiesDictionary Bodies = new HumanoidBodiesDictionary();

            public Library()
            {
                var tracks = new[] { (1, "Pájaros", "musica_pajaros"), (2, "Grillos", "musica_grillos"), (3, "Olas", "musica_olas") };
                var music = tracks.Select(t => Add<MusicItemData, MusicContentData>("music", t.Item1, t.Item2, (item, content) => content.audioClip = Clip(t.Item3, 2f))).ToList();

                var scenarios = new[] { (1, "Bosque", "escenario_bosque", ScenarioType.Day), (2, "Ciudad de noche", "escenario_ciudad", ScenarioType.Night) };
                foreach (var (id, name, file, type) in scenarios)
                    Add<ScenarioItemData, ScenarioContentData>("scenario", id, name, (item, content) =>
                    {
                        item.scenarioType = type;
                        item.thumbnailSprite = Sprite(file);
                        content.scenarioPrefab = Host.Prefab(name);
                        content.defaultMusicReference = new AssetReference(Keys[music[id - 1]]);
                    });

                var elements = new[] { (1, "Perro", "perro", ElementCategory.Animals), (2, "Gato", "gato", ElementCategory.Animals), (3, "Árbol", "arbol", ElementCategory.Plants), (4, "Flor", "flor", ElementCategory.Plants) };
                foreach (var (id, name, file, category) in elements)
                    Add<ElementItemData, ElementContentData>("element", id, name, (item, content) =>
                    {
                        item.category = category;
                        item.thumbnailSprite = Sprite(file + "_icono");
                        content.fullSprite = Sprite("objeto_" + file);
                        content.sound = Clip("sonido_" + file, 0.5f);
                    });

                string[] feelings = { "Alegre", "Triste", "Enfadado", "Sorprendido", "Asustado", "Pensativo" };
                for (var expression = (CharacterExpression)0; expression < CharacterExpression.COUNT; expression++)
                {
                    var value = expression;
                    Add<CharacterExpressionItemData, CharacterExpressionContentData>("expression", (int)expression, feelings[(int)expression], (item, content) => content.expression = value);
                }

                for (var bodyType = (BodyType)0; bodyType < BodyType.COUNT; bodyType++)
                {
                    if (bodyType == BodyType.Abstract) continue;
                    var heads = List<CharacterHeadItemDataList>(bodyType);
                    var faces = List<CharacterFaceItemDataList>(bodyType);
                    var bodies = List<CharacterBodyItemDataList>(bodyType);
                    for (int n = 1; n <= 2; n++)
                    {
                        int id = 10 * ((int)bodyType + 1) + n;
                        Part(heads, bodyType, Add<CharacterHeadItemData, CharacterHeadContentData>("head", id, $"Cabeza {bodyType} {n}", (item, content) =>
                        {
                            item.mask = content.mask = Sprite(item.name + " máscara");
                            content.sprite = Sprite(item.name);
                        }));
                        Part(faces, bodyType, Add<CharacterFaceItemData, CharacterFaceContentData>("face", id, $"Cara {bodyType} {n}", (item, content) =>
                            content.facialExpressions = feelings.Select(feeling => Sprite($"{item.name} {feeling}")).ToArray()));
                        Part(bodies, bodyType, Add<CharacterBodyItemData, CharacterBodyContentData>("body", id, $"Cuerpo {bodyType} {n}", (item, content) =>
                        {
                            item.mask = content.mask = Sprite(item.name + " máscara");
                            content.rigPrefab = Host.Prefab(item.name);
                        }));
                    }
                    Heads[bodyType] = heads;
                    Faces[bodyType] = faces;
                    Bodies[bodyType] = bodies;
                }
            }

            /// <summary>An item and its content, registered with Addressables under the item's kind and id.</summary>
            private T Add<T, TContent>(string kind, int id, string name, Action<T, TContent> setUp) where T : ItemData where TContent : ScriptableObject
            {
                string key = $"{kind}/{id}";
                var content = ScriptableObject.CreateInstance<TContent>();
                content.name = name;
                Host.Set(content, "id", id);
                var item = ScriptableObject.CreateInstance<T>();
                ((Object)item).name = name;
                item.name = name;
                item.id = id;
                item.contentReference = new AssetReference(key + "/content");
                if (item is CharacterItemData part) part.thumbnailSprite = Sprite(name);
                setUp(item, content);
                Addressables.RegisterAsset(key, item);
                Addressables.RegisterAsset(key + "/content", content);
                Keys[item] = key;
                Contents[item] = content;
                return item;
            }

            private void Part<T>(ItemList<T> list, BodyType bodyType, T item) where T : ItemData
            {
                BodyTypes[item] = bodyType;
                list.items.Add(new AssetReference(Keys[item]));
            }

            private static T List<T>(BodyType bodyType) where T : ScriptableObject
            {
                var list = ScriptableObject.CreateInstance<T>();
                list.name = $"{typeof(T).Name} {bodyType}";
                return list;
            }
        }
    }
}
