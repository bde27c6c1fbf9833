// Stand-in for TextMesh Pro's text components (TMPro.TMP_Text and TextMeshProUGUI). There is no
// font or renderer: the mesh is one quad of four vertices per character of the text, coloured with
// the text's colour, and whitespace is not visible. As in TMP the mesh (textInfo) is rebuilt when
// the text or the colour has changed, at the next render of an active text or at once by
// ForceMeshUpdate; textInfo stays the same object and its arrays only grow, so a script may keep it
// and write vertex colours into it. TMP_Text is not abstract here, so that a host can make one where
// a field asks for a TMP_Text.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        private static readonly List<TMP_Text> live = new List<TMP_Text>();

        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;

        private TMP_TextInfo info;
        private bool generated;
        private string generatedText;
        private Color generatedColor;

        static TMP_Text()
        {
            Host.Rendering += RebuildChanged;
            Host.Resetting += live.Clear;
        }

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public void SetText(string sourceText) => text = sourceText;

        public float fontSize { get => m_fontSize; set => m_fontSize = value; }

        public TMP_TextInfo textInfo => info ??= new TMP_TextInfo();

        /// <summary>Rebuilds the mesh and textInfo now.</summary>
        public void ForceMeshUpdate() => Rebuild();

        /// <summary>Hands the edited vertex data to the mesh; with no renderer, the data in textInfo is all there is.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

        internal override void OnRegister()
        {
            base.OnRegister();
            live.Add(this);
        }

        internal override void OnUnregister()
        {
            base.OnUnregister();
            live.Remove(this);
        }

        private static void RebuildChanged()
        {
            foreach (var t in live.ToArray())
                if (t.isActiveAndEnabled && (!t.generated || t.generatedText != t.text || t.generatedColor != t.color)) t.Rebuild();
        }

        private void Rebuild()
        {
            var data = textInfo;
            string s = text ?? "";
            Color32 vertexColor = color;
            if (data.characterInfo.Length < s.Length) Array.Resize(ref data.characterInfo, s.Length);
            ref var mesh = ref data.meshInfo[0];
            if (mesh.colors32.Length < s.Length * 4) Array.Resize(ref mesh.colors32, s.Length * 4);
            for (int i = 0; i < s.Length; i++)
            {
                data.characterInfo[i] = new TMP_CharacterInfo
                {
                    isVisible = !char.IsWhiteSpace(s[i]) && !char.IsControl(s[i]),
                    materialReferenceIndex = 0,
                    vertexIndex = i * 4,
                };
                for (int v = 0; v < 4; v++) mesh.colors32[i * 4 + v] = vertexColor;
            }
            data.characterCount = s.Length;
            generated = true;
            generatedText = s;
            generatedColor = color;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { colors32 = new Color32[0] } };
    }

    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
    }

    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    [Flags]
    public enum TMP_VertexDataUpdateFlags { Colors32 = 16 }
}
