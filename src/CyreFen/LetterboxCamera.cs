/*
 * Turns the attached camera into a backdrop that renders no layers, clears to solid black and has
 * depth -100. It is drawn before cameras with higher depth, so black shows wherever they leave the
 * screen uncovered. It also makes sure an AspectRatioEnforcer is present.
 */
using UnityEngine;

namespace CyreFen
{
    [RequireComponent(typeof(Camera))]
    [RequireComponent(typeof(AspectRatioEnforcer))]
    public class LetterboxCamera : MonoBehaviour
    {
        private Camera cam;

        private void Awake()
        {
            cam = GetComponent<Camera>();
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.backgroundColor = Color.black;
            
            // A mask of zero excludes every layer, so only the clear colour is drawn.
            cam.cullingMask = 0;
            
            cam.depth = -100;
            
            // RequireComponent normally adds the enforcer already; if it is still absent, this
            // check adds one at runtime.
            if (GetComponent<AspectRatioEnforcer>() == null)
            {
                Debug.LogWarning("[LetterboxCamera] No AspectRatioEnforcer found! Adding one...");
                gameObject.AddComponent<AspectRatioEnforcer>();
            }
        }
    }
}
