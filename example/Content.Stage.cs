using PrivaNia.ImmersiveStage;
using PrivaNia.ImmersiveStage.Scenarios;
using UnityEngine;

namespace PrivaNia.Example
{
    /// <summary>
    /// The scenarios as the stage editor spawns them: a backdrop ScenarioWidth units wide, between a
    /// left and a right anchor that the camera keeps within, a sky that follows the camera half way,
    /// a foreground that fades while a figure is selected, and two spots where a word pops up.
    /// </summary>
    public static partial class Content
    {
        /// <summary>Where the backdrop's left and right anchors stand; each is AnchorWidth units wide.</summary>
        private const float LeftAnchorX = 0f, RightAnchorX = 30f, AnchorWidth = 10f;

        private static readonly string[][] ScenarioWords = { new[] { "árbol", "río" }, new[] { "farola", "luna" } };

        static partial void FleshOutStage()
        {
            var scenarios = Items<ScenarioItemData>();
            for (int i = 0; i < scenarios.Count; i++)
                ContentOf<ScenarioContentData>(scenarios[i]).scenarioPrefab = ScenarioPrefab(scenarios[i].name, ScenarioWords[i]);
        }

        private static GameObject ScenarioPrefab(string name, string[] words)
        {
            return Host.Prefab(name, prefab =>
            {
                var sprites = prefab.AddComponent<ScenarioSprites>();
                Host.Set(sprites, "leftAnchors", new[] { Backdrop(prefab, "Left", LeftAnchorX, 0f) });
                Host.Set(sprites, "rightAnchors", new[] { Backdrop(prefab, "Right", RightAnchorX, 0f) });
                Host.Set(sprites, "foregroundSprites", new[] { Backdrop(prefab, "Front", (LeftAnchorX + RightAnchorX) / 2f, -1f) });
                Host.Set(Backdrop(prefab, "Sky", 0f, 1f).gameObject.AddComponent<Parallax>(), "parallaxEffect", 0.5f);

                var wordPositions = new GameObject("Words").transform;
                wordPositions.SetParent(prefab.transform, false);
                for (int i = 0; i < words.Length; i++)
                {
                    var spot = new GameObject(words[i]).AddComponent<WordPopupPosition>();
                    spot.transform.SetParent(wordPositions, false);
                    spot.transform.localPosition = new Vector3(LeftAnchorX + 6f + i * (RightAnchorX - LeftAnchorX - 12f), 1f, 0f);
                    Host.Set(spot, "word", words[i]);
                }

                var scenario = prefab.AddComponent<Scenario>();
                Host.Set(scenario, "scenarioSprites", sprites);
                Host.Set(scenario, "helpPhrasesSetter", prefab.GetComponent<HelpPhrasesSetter>());
                Host.Set(scenario, "wordPositionsParent", wordPositions);
            });
        }

        /// <summary>A blank picture AnchorWidth units wide (ten pixels a unit), standing at x.</summary>
        private static SpriteRenderer Backdrop(GameObject scenario, string name, float x, float z)
        {
            var renderer = new GameObject(name).AddComponent<SpriteRenderer>();
            renderer.transform.SetParent(scenario.transform, false);
            renderer.transform.localPosition = new Vector3(x, 0f, z);
            var texture = new Texture2D((int)(AnchorWidth * 10), 80) { name = scenario.name + " " + name };
            renderer.sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 10f);
            return renderer;
        }
    }
}
