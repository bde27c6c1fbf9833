/*
 * Tints a sprite's skin and hair colors and sets its mask texture through shader properties on a
 * per-object material copy. The copy is made lazily on the first SetMask or ReplaceColors call.
 * ResetCachedMaterials restores the original material and destroys the copy, so the next call
 * makes a fresh one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia
{
    public class ReplaceSpriteColors : MonoBehaviour
    {
        private Material currentMaterial;
        private Material originalMaterial;

        private void CacheMaterials()
        {
            Renderer renderer = GetComponent<Renderer>();
            Image image = GetComponent<Image>();

            // A Renderer takes precedence over an Image. Renderer.material already returns an
            // instance owned by this renderer, while an Image's material has to be cloned and
            // assigned by hand. With neither component nothing is cached, and every call tries
            // again.
            if (renderer != null)
            {
                originalMaterial = renderer.sharedMaterial;
                currentMaterial = renderer.material;
            }
            else if (image != null)
            {
                originalMaterial = image.material;
                currentMaterial = Instantiate(image.material);
                image.material = currentMaterial;
            }
        }

        public void SetMask(Sprite mask)
        {
            if (!currentMaterial)
                CacheMaterials();

            if (currentMaterial)
                currentMaterial.SetTexture("_MaskTex", mask ? mask.texture : null);
        }

        public void ReplaceColors(Color? skinColor, Color? hairColor)
        {
            if (!currentMaterial)
                CacheMaterials();

            if (currentMaterial)
            {
                if (skinColor.HasValue)
                    currentMaterial.SetColor("_SkinTint", skinColor.Value);

                if (hairColor.HasValue)
                    currentMaterial.SetColor("_HairTint", hairColor.Value);
            }
        }

        public void ResetCachedMaterials()
        {
            if (!originalMaterial)
                return;

            Renderer renderer = GetComponent<Renderer>();
            Image image = GetComponent<Image>();

            if (renderer != null)
                renderer.sharedMaterial = originalMaterial;
            else if (image != null)
                image.material = originalMaterial;

            // The tinted copy is no longer used by anything.
            Destroy(currentMaterial);
            originalMaterial = null;
            currentMaterial = null;
        }
    }
}
