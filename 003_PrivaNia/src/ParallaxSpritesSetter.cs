/*
 * Assigns sprites to a grid of renderers, pairing rendererLayers[i][j] with spriteLayers[i][j]. A
 * mismatch in layer count or per-layer count throws. The catch only logs the message, so layers
 * handled before the mismatch keep their new sprites.
 */
using UnityEngine;
using PrivaNia;

public class ParallaxSpritesSetter : MonoBehaviour {
	[Header("Sprite Renderers")]
	[SerializeField] private ParallaxLayerSpriteRenderers[] rendererLayers = null;

	public void SetSprites(ParallaxLayerSprites[] spriteLayers) {
		try {
			// A null array on either side counts as a mismatch.
			if(rendererLayers == null || spriteLayers == null || rendererLayers.Length != spriteLayers.Length) throw new System.Exception("The number of renderer layers has to match the number of sprite layers.");

			for(int i = 0; i < rendererLayers.Length; i++) {
				if(rendererLayers[i].Length != spriteLayers[i].Length) throw new System.Exception("The number of renderers per layer has to match the number of sprites per layer.");
				for(int j = 0; j < rendererLayers[i].Length; j++) rendererLayers[i][j].sprite = spriteLayers[i][j];
			}
		} catch(System.Exception e) { Debug.LogError("There was en error setting the sprites: " + e.Message); }
	}
}
