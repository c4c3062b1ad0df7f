/*
 * Keeps an orthographic camera's size proportional to the current screen length along one chosen
 * axis. Awake stores the camera's starting size as the reference size. Each Update recomputes
 * orthographicSize, but only when the screen length or the reference size has changed since the
 * last scale. SetCameraSize and ResetCameraSize change only the stored reference size, so their
 * effect appears on the next Update.
 */
using UnityEngine;

namespace LansaLix
{
    [RequireComponent(typeof(Camera))]
    public class CameraScalar : MonoBehaviour
    {
        public enum Axis
        {
            Width,
            Height,
        }

        [SerializeField]
        [Tooltip("Most specifically defined axis to fit to. Has longer length to draw distances / sizes that are defined relative to pixels so that they don't scale vertically or horizontally")]
        private Axis referenceResolutionAxis;

        [SerializeField]
        [Tooltip("The scalar will be relevant to this number. E.g. if this is 1000 and the scalable resolution is 500x800. At this aspect ratio an orthographic camera will default to a 800 size assuming height is its referenceResolutionAxis. However, this script will scale the size accordingly to this resolution's value, thus giving us a final 400 size for this camera.")]
        private int referenceResolution = 1920;

        private Camera cameraToScale;
        private float initialReferenceCameraSize;
        private float currentReferenceCameraSize;
        private int lastResolutionScaled;
        private float lastReferenceCameraSize;

        private void Awake()
        {
            cameraToScale = GetComponent<Camera>();

            Log.Assert(LogGroups.Engine, cameraToScale.orthographic, $"CameraScalar only works with orthographicSize camera. {GameObjectUtil.GetPath(gameObject)}");

            initialReferenceCameraSize = cameraToScale.orthographicSize;
            currentReferenceCameraSize = initialReferenceCameraSize;
        }

        private void Update()
        {
            int currentResolution = referenceResolutionAxis == Axis.Width ? Screen.width : Screen.height;
            // lastResolutionScaled starts at 0, so the first Update applies a size whenever the
            // chosen axis has a nonzero length.
            if (lastResolutionScaled != currentResolution || lastReferenceCameraSize != currentReferenceCameraSize)
            {
                // Size scales linearly with screen pixels. With referenceResolution 1920, a
                // 960-pixel axis and a reference size of 5, the result is 960 / 1920 * 5 = 2.5.
                // The float cast keeps the division from truncating to 0.
                cameraToScale.orthographicSize = (float)currentResolution / referenceResolution * currentReferenceCameraSize;
                lastResolutionScaled = currentResolution;
                lastReferenceCameraSize = currentReferenceCameraSize;
            }
        }

        public void SetCameraSize(float cameraSize)
        {
            currentReferenceCameraSize = cameraSize;
        }
        public void ResetCameraSize()
        {
            SetCameraSize(initialReferenceCameraSize);
        }
    }
}
