using Fentetor.MouseCursor;
using PriraTro.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Parts
{
    public class PartsTests : UnityTest
    {
        [Fact]
        public void HoverCursorShowsTheAssetsCursorOnlyWhileThePointerIsOver()
        {
            var data = ScriptableObject.CreateInstance<MouseCursorData>();
            data.texture = new Texture2D(8, 8);
            data.hotSpot = new Vector2(2, 3);
            data.mode = CursorMode.ForceSoftware;
            var changer = Make<MouseCursorChanger>("Help", c => Host.Set(c, "cursor", data));
            Cursor.SetCursor(new Texture2D(1, 1), Vector2.one, CursorMode.Auto);

            Host.Frame();
            Assert.Null(Cursor.CurrentTexture);
            Assert.Equal(CursorMode.ForceSoftware, Cursor.CurrentMode);

            changer.OnPointerEnter(new PointerEventData(null));
            Assert.Same(data.texture, Cursor.CurrentTexture);
            Assert.Equal(new Vector2(2, 3), Cursor.CurrentHotspot);

            changer.OnPointerExit(new PointerEventData(null));
            Assert.Null(Cursor.CurrentTexture);
            Assert.Equal(Vector2.zero, Cursor.CurrentHotspot);
            Assert.Equal(CursorMode.ForceSoftware, Cursor.CurrentMode);
        }

        [Fact]
        public void TabbedViewShowsThePanelOfTheToggleThatIsOnUntilItIsDestroyed()
        {
            var tabs = new TabAssociation[3];
            Toggle[] toggles = new Toggle[3];
            var view = Make<TabbedView>("Tabs", v =>
            {
                var group = v.GetComponent<ToggleGroup>();
                for (int i = 0; i < 3; i++)
                {
                    toggles[i] = new GameObject("Tab " + i).AddComponent<Toggle>();
                    toggles[i].transform.SetParent(v.transform);
                    toggles[i].SetIsOnWithoutNotify(i == 1);
                    toggles[i].group = group;
                    tabs[i] = new TabAssociation { toggle = toggles[i], panel = new GameObject("Panel " + i) };
                }
                Host.Set(v, "tabAssociations", tabs);
            });

            Host.Frame();
            Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(tabs, t => t.panel.activeSelf));

            toggles[2].OnPointerClick(new PointerEventData(null));
            Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(tabs, t => t.panel.activeSelf));

            Object.Destroy(view.gameObject);
            Host.Frame();
            tabs[0].panel.SetActive(false);
            toggles[0].isOn = true;
            Assert.False(tabs[0].panel.activeSelf);
        }
    }
}
