/*
 * Turns each character body item's rig prefab into a posable figure: torso, arms and legs sprite
 * parts, a head on its own joint, a face tied to that joint, and a joint and target for each hand
 * and foot. All parts share one tint material and sit on CharacterLayer. The part renderers and
 * their colour replacers are handed to the rig's CharacterBody through its lists and fields.
 */
using UnityEngine;

namespace PrivaNia.Example
{
    /// <summary>
    /// The characters' own content: each humanoid body's rig prefab, the CharacterBody that the
    /// editor's previewer and the stage spawn. Its parts are blank sprites on the Character layer,
    /// tinted through a material with the mask and tint properties, and its joints and limb targets
    /// are plain transforms.
    /// </summary>
    public static partial class Content
    {
        /// <summary>The layers that the character editor's captures render ("Character", "Object Character Render").</summary>
        public const int CharacterLayer = 8;
        public const int ObjectCharacterLayer = 9;

        static partial void FleshOutCharacters()
        {
            // Runs once each time the library is built, so every body of every humanoid type, two
            // per type, gets its rig filled in.
            foreach (var body in Items<CharacterBodyItemData>())
                BuildCharacterRig(ContentOf<CharacterBodyContentData>(body).rigPrefab);
        }

        private static void BuildCharacterRig(GameObject rig)
        {
            // A new material per rig, shared by all of that rig's parts.
            var tint = new Material(Shader.Find("PrivaNia/Character Tint")) { name = "Character Tint" };
            // New GameObjects don't inherit their parent's layer, which is why Node also sets the
            // layer on each child.
            rig.layer = CharacterLayer;
            var body = rig.AddComponent<CharacterBody>();

            Transform Node(string name, Transform parent, float x, float y)
            {
                var node = new GameObject(name).transform;
                // Passing false keeps the node's local coordinates, so the next line places it
                // relative to its parent.
                node.SetParent(parent, false);
                node.localPosition = new Vector3(x, y, 0f);
                node.gameObject.layer = CharacterLayer;
                return node;
            }
            SpriteRenderer Part(string name, Transform parent, float x, float y, Sprite sprite)
            {
                var renderer = Node(name, parent, x, y).gameObject.AddComponent<SpriteRenderer>();
                renderer.sprite = sprite;
                Host.Set(renderer, "m_Material", tint);
                return renderer;
            }
            ReplaceSpriteColors Tinted(SpriteRenderer part) => part.gameObject.AddComponent<ReplaceSpriteColors>();

            // Legs sit at y -0.14, the same height as the foot joints below.
            var torso = Part("Torso", rig.transform, 0f, 0f, Sprite(rig.name + " torso", 12, 20));
            var arms = Part("Arms", rig.transform, 0f, 0.02f, Sprite(rig.name + " brazos", 16, 10));
            var legs = Part("Legs", rig.transform, 0f, -0.14f, Sprite(rig.name + " piernas", 10, 12));
            body.TorsoParts.Add(torso);
            body.Arms.Add(arms);
            body.Legs.Add(legs);
            // Colour replacers are added in torso, arms, legs order, matching the part lists.
            foreach (var part in new[] { torso, arms, legs }) body.BodyPartsColorReplacers.Add(Tinted(part));

            body.HeadJoint = Node("Head Joint", rig.transform, 0f, 0.1f);
            // The head is a child of the joint, so turning the joint carries it; its rig height is
            // 0.1 + 0.04 = 0.14, level with the face.
            body.Head = Part("Head", body.HeadJoint, 0f, 0.04f, null);
            body.HeadColorReplacer = Tinted(body.Head);
            body.Face = Part("Face", rig.transform, 0f, 0.14f, null);
            // The face is parented to the rig, not the joint, so it tracks the head only through
            // this follower.
            body.HeadFollowerForFace = body.Face.gameObject.AddComponent<JointFollower>();
            body.HeadFollowerForFace.Joint = body.HeadJoint;

            // Each limb's target sits 0.06 below its joint, mirrored in x between right and left.
            body.RightHandJoint = Node("Right Hand Joint", rig.transform, 0.08f, 0.02f);
            body.RightHandTarget = Node("Right Hand Target", rig.transform, 0.08f, -0.04f);
            body.LeftHandJoint = Node("Left Hand Joint", rig.transform, -0.08f, 0.02f);
            body.LeftHandTarget = Node("Left Hand Target", rig.transform, -0.08f, -0.04f);
            body.RightFootJoint = Node("Right Foot Joint", rig.transform, 0.03f, -0.14f);
            body.RightFootTarget = Node("Right Foot Target", rig.transform, 0.03f, -0.2f);
            body.LeftFootJoint = Node("Left Foot Joint", rig.transform, -0.03f, -0.14f);
            body.LeftFootTarget = Node("Left Foot Target", rig.transform, -0.03f, -0.2f);
        }
    }
}
