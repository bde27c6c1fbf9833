using System;
using UnityEngine;

namespace PrivaNia.Example
{
    /// <summary>
    /// The program's content as the example has it: blank art, silent sounds, and the catalogs that
    /// the translation manager and the editors read.
    /// </summary>
    public static partial class Content
    {
        /// <summary>A silent clip of the given length.</summary>
        public static AudioClip Clip(string name, float seconds)
        {
            const int frequency = 8000;
            var clip = AudioClip.Create(name, Math.Max(1, (int)(seconds * frequency)), 1, frequency, false);
            clip.name = name;
            return clip;
        }

        /// <summary>A blank sprite of the given size in pixels.</summary>
        public static Sprite Sprite(string name, int width = 8, int height = 8)
        {
            var sprite = UnityEngine.Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>The character parts of each humanoid body type, which the translation manager fetches from.</summary>
        public static void Fill(DataHandling.DatabaseTranslationManager translation)
        {
            var heads = new HumanoidHeadsDictionary();
            var faces = new HumanoidFacesDictionary();
            var bodies = new HumanoidBodiesDictionary();
            for (var bodyType = (BodyType)0; bodyType < BodyType.COUNT; bodyType++)
            {
                if (bodyType == BodyType.Abstract) continue;
                heads[bodyType] = List<CharacterHeadItemDataList>(bodyType);
                faces[bodyType] = List<CharacterFaceItemDataList>(bodyType);
                bodies[bodyType] = List<CharacterBodyItemDataList>(bodyType);
            }
            Host.Set(translation, "humanoidHeadsDictionary", heads);
            Host.Set(translation, "humanoidFacesDictionary", faces);
            Host.Set(translation, "humanoidBodiesDictionary", bodies);
        }

        private static T List<T>(BodyType bodyType) where T : ScriptableObject
        {
            var list = ScriptableObject.CreateInstance<T>();
            list.name = $"{typeof(T).Name} {bodyType}";
            return list;
        }
    }
}
