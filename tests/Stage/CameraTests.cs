/*
 * Opens the immersive stage and checks that the main camera's x position follows arrow keys,
 * horizontal scroll, a mouse drag and the minimap slider, that it stays within the bounds of the
 * camera anchoring, and that it moves to a character when that character's face is clicked in the
 * add-character popup.
 */
using PrivaNia.ImmersiveStage;
using PrivaNia.Presentation;
using PrivaNia.UI;
using PrivaNia.Example;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace PrivaNia.Tests.Stage
{
    public class CameraTests : StageTest
    {
        [Fact]
        public void TheCameraPansByKeysScrollAndDragWithinTheScenarioFollowsTheMinimapAndFocusesOnACharacterToSelectIt()
        {
            var stage = OpenStage();
            var camera = Camera.main.transform;
            var anchoring = Get<CameraAnchoring>(stage, "cameraAnchoring");
            // Holding the right arrow for three frames moves the camera to x = 13.
            Input.PressKey(KeyCode.RightArrow);
            Host.RunFrames(3);
            Input.ReleaseKey(KeyCode.RightArrow);
            Host.Frame();
            Assert.Equal(13f, camera.position.x, 2);
            // A horizontal scroll of −1.5 moves the camera left by 0.5, from 13 to 12.5.
            Input.Scroll(new Vector2(-1.5f, 0f));
            Host.Frame();
            Assert.Equal(12.5f, camera.position.x, 2);
            var grab = new Vector3(15f, 2f, 0f);
            Input.mousePosition = Screen(grab);
            Input.PressKey(KeyCode.Mouse0);
            Host.Frame();
            // The pointer drags one unit to the left from the world point it grabbed, and the
            // camera moves one unit right, from 12.5 to 13.5, which keeps the grabbed point under
            // the pointer.
            Input.mousePosition = Screen(grab + Vector3.left);
            Host.RunFrames(2);
            Input.ReleaseKey(KeyCode.Mouse0);
            Host.Frame();
            Assert.Equal(13.5f, camera.position.x, 2);
            Input.PressKey(KeyCode.RightArrow);
            // Three seconds of held key go well past the right edge, and the position has to clamp
            // exactly to the maximum.
            Host.RunSeconds(3f);
            Input.ReleaseKey(KeyCode.RightArrow);
            Assert.Equal(anchoring.GetCameraMaxPos(), camera.position.x);

            var minimap = Get<MinimapControls>(stage, "minimapControls");
            // The slider value is set between pointer down and pointer up, and a frame is run in
            // between, so the camera follows the slider during the drag.
            minimap.OnPointerDown(new PointerEventData(EventSystem.current));
            minimap.GetSlider().value = 0.25f;
            Host.Frame();
            minimap.OnPointerUp(new PointerEventData(EventSystem.current));
            // Slider 0.25 maps linearly onto the range: a quarter of the way from the minimum to
            // the maximum camera position.
            Assert.Equal(Mathf.Lerp(anchoring.GetCameraMinPos(), anchoring.GetCameraMaxPos(), 0.25f), camera.position.x, 3);

            var slot = Get<AddCharacterPopUpSlot[]>(Get<AddCharacterPopUp>(stage, "addCharacterPopUp"), "characterSlots")[0];
            Person.Click(slot, "characterFaceButton");
            Assert.True(Person.WaitUntil(() => stage.SpriteSelector.CharacterSelected()));
            // Clicking the first slot's face selects that character and centres the camera on its
            // x of 8.
            Assert.Equal(8f, camera.position.x);
        }
    }
}
