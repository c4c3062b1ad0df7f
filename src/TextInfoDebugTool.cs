/*
 * An empty component that runs in edit mode and has no behavior.
 */
using UnityEngine;

[UnityEngine.ExecuteInEditMode]
public class TextInfoDebugTool : UnityEngine.MonoBehaviour
{
}
