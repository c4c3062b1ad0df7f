/*
 * Every frame, including in the editor, copies a target RectTransform's world position, pivot,
 * anchors and size delta onto this object's RectTransform, so the two rectangles line up.
 */
using UnityEngine;

[UnityEngine.ExecuteInEditMode]
public class FollowRectTransform : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField] private RectTransform transformToFollow;
    private RectTransform rectTransform;

    private void Awake() => this.rectTransform = this.GetComponent<RectTransform>();

    protected void Update()
    {
        // The cached RectTransform is fetched again if it is still null, so Update still works if
        // it runs before Awake has set it.
        if ((UnityEngine.Object)this.rectTransform == (UnityEngine.Object)null)
            this.rectTransform = this.GetComponent<RectTransform>();
        if (!this.isActiveAndEnabled || !((UnityEngine.Object)this.transformToFollow != (UnityEngine.Object)null))
            return;
        this.rectTransform.position = this.transformToFollow.position;
        this.rectTransform.pivot = this.transformToFollow.pivot;
        this.rectTransform.anchorMin = this.transformToFollow.anchorMin;
        this.rectTransform.anchorMax = this.transformToFollow.anchorMax;
        this.rectTransform.sizeDelta = this.transformToFollow.sizeDelta;
    }
}
