/*
 * Checks how figures on the immersive stage are selected and edited. A clicked figure gets handles
 * to move, resize, rotate, flip and pose it. Clicking empty space or an interface-layer collider
 * clears the selection. While a figure is selected the finish button is disabled, and finishing
 * stores the pose in the first stage entry of Characters.addedCharacters.
 */
using System.Linq;
using PrivaNia.Example;
using PrivaNia.ImmersiveStage;
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Stage
{
    public class FigureTests : StageTest
    {
        /// <summary>
        /// Returns the transformer above the first character body under the asset spawner, which is
        /// the character figure and not a prop.
        /// </summary>
        private static SpriteTransformer Figure(ImmersiveStageView stage)
            => Get<AssetSpawner>(stage, "assetSpawner").GetComponentInChildren<CharacterBody>().GetComponentInParent<SpriteTransformer>();

        [Fact]
        public void AClickedFigureIsMovedResizedTurnedFlippedAndPosedWithItsHandlesAndFinishingSavesItsPose()
        {
            var stage = OpenStage();
            var ana = Figure(stage);
            var finish = Get<Button>(stage, "finishButton");
            ClickAt(ana.transform.position);
            Assert.True(stage.SpriteSelector.CharacterSelected());
            Assert.False(finish.interactable);

            var handles = Get<SpriteUIControls>(stage.SpriteSelector, "uiControls");
            var start = ana.transform.position;
            Drag(Get<SpriteMoveControl>(handles, "moveControl"), start, start + new Vector3(2f, 1f, 0f));
            Near(start + new Vector3(2f, 1f, 0f), ana.transform.position);
            float scale = ana.GetScaleFactor();
            Drag(Get<SpriteResizeControl>(handles, "topRightControl"), ana.GetTopRightVertexWorldPos(), ana.GetTopRightVertexWorldPos() + new Vector3(0.5f, 0.5f, 0f));
            // Dragging the top-right corner handle outward by half a unit on both axes has to
            // increase the scale factor.
            Assert.True(ana.GetScaleFactor() > scale);
            var pivot = ana.GetCenterWorldPos();
            // A drag from the point one unit right of the centre to the point one unit above it
            // sweeps a quarter turn, which reads as 90° of local rotation.
            Drag(Get<SpriteRotationControl>(handles, "rotationControl"), pivot + Vector3.right, pivot + Vector3.up);
            Assert.Equal(90f, ana.GetLocalRotation(), 1f);
            var centre = ana.GetCenterWorldPos();
            // Rotate adds to the current angle, so 90 + 90 gives 180, and the figure turns about
            // its centre, which stays where it was.
            ana.Rotate(90f);
            Assert.Equal(180f, ana.GetLocalRotation(), 1f);
            Near(centre, ana.GetCenterWorldPos());
            // A drag that starts and ends at the same point counts as a tap on the flip handle.
            Drag(Get<SpriteFlipControl>(handles, "flipControl"), pivot, pivot);
            Assert.True(ana.IsFlipped());

            var knob = Get<IkKnob>(Get<LimbsControlToggle>(stage.SpriteSelector, "limbsControls"), "rightHandKnob");
            var hand = ana.GetRightHandTarget();
            var reach = hand.position + new Vector3(0.3f, 0.2f, 0f);
            Drag(knob, hand.position, reach);
            Near(reach, hand.position);
            float turn = hand.eulerAngles.z;
            Drag(knob.limbRotationControl, hand.position + Vector3.right, hand.position + Vector3.up);
            // Adding 360 before the modulo keeps the difference in the range 0–360 when the angle
            // wraps. For example, from 300° to 30° gives (30 − 300 + 360) % 360 = 90.
            Assert.Equal(90f, (hand.eulerAngles.z - turn + 360f) % 360f, 1f);

            // A point away from every figure clears the selection and turns the finish button back
            // on.
            ClickAt(new Vector3(20f, 3f, 0f));
            Assert.False(stage.SpriteSelector.CharacterSelected());
            Assert.True(finish.interactable);
            // The true in the tuple stands for the flip set above. The saved pose is read from
            // index 0 of each per-stage list.
            var pose = (ana.transform.localPosition, true, hand.localPosition, hand.localRotation.eulerAngles.z);
            Person.Click(finish);
            var saved = Characters.addedCharacters[0];
            Assert.Equal(pose, (saved.Positions[0].Value, saved.Flipped[0], saved.RightHandTargetPositions[0].Value, saved.RightHandTargetRotations[0].Value));
        }

        [Fact]
        public void AClickOnAPropsArtAwayFromItsMiddleSelectsIt()
        {
            SaveStory();
            // A 200×100 sprite makes the dog wide enough that a click 0.4 units right and 0.2
            // units up of its position still lands on the art but away from its middle.
            Elements.elementsPerStage[0][0].contentObject.content.fullSprite = Content.Sprite("objeto_perro", 200, 100);
            var stage = Open<ImmersiveStageView>(ViewKind.ImmersiveStage, "FirstImmersiveStage");
            var dog = Get<Transform>(Get<AssetSpawner>(stage, "assetSpawner"), "objectsContainer").GetChild(0);

            ClickAt(dog.position + new Vector3(0.4f, 0.2f, 0f));
            Assert.True(stage.SpriteSelector.CharacterSelected());
        }

        [Fact]
        public void AClickOnSomethingOfTheInterfaceLayerInFrontOfAFigureClearsTheSelection()
        {
            var stage = OpenStage();
            var ana = Figure(stage);
            ClickAt(ana.transform.position);
            var panel = new GameObject("Panel") { layer = LayerMask.NameToLayer("UI") };
            // The panel's collider sits one unit nearer the camera than the figure and on the UI
            // layer. The click has to clear the selection without picking the figure behind it,
            // and must log no errors.
            panel.AddComponent<BoxCollider2D>().transform.position = ana.transform.position - Vector3.forward;

            ClickAt(ana.transform.position);
            Assert.False(stage.SpriteSelector.CharacterSelected());
            Assert.Empty(Host.Errors);
        }
    }
}
