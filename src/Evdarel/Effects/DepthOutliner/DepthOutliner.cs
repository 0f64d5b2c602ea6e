/*
 * Makes the main camera produce a depth texture at start, then passes each rendered image through
 * the outliner material. Because of ImageEffectOpaque, the pass runs after opaque geometry and
 * before transparent objects.
 */
using UnityEngine;

namespace Evdarel.Effects.DepthOutliner {
  // source https://www.shadertoy.com/view/ldfcDN
  // http://www.geeks3d.com/20100629/gldepthoffield-replicate-the-focus-and-blur-effects-of-a-camera-in-a-scene/
  // https://catlikecoding.com/unity/tutorials/advanced-rendering/fxaa/
  [ExecuteInEditMode]
  public class DepthOutliner : MonoBehaviour {
    [SerializeField]
    private Material _outlinerMaterial;

    private void Start() {
      Camera.main.depthTextureMode = DepthTextureMode.Depth;
    }

    [ImageEffectOpaque]
    private void OnRenderImage(RenderTexture src, RenderTexture dst) {
      Graphics.Blit(src, dst, _outlinerMaterial);
    }
  }
}
