/*
 * Draws an assigned mesh with an assigned material through a CanvasRenderer, so custom geometry
 * appears in the UI; the mesh is pushed on enable and cleared on disable.
 */
using UnityEngine;

[UnityEngine.ExecuteInEditMode]
[UnityEngine.RequireComponent(typeof(UnityEngine.CanvasRenderer))]
public class UIMeshRenderer : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField] private Mesh _mesh;
    [UnityEngine.SerializeField] private Material _material;
    private UnityEngine.CanvasRenderer _canvasRenderer;

    public void Awake() => this._canvasRenderer = this.GetComponent<UnityEngine.CanvasRenderer>();

    /// <summary>
    /// This is the only place the mesh is sent, so changes to the mesh or material show after the
    /// next enable.
    /// </summary>
    public void OnEnable() => this.SetMesh();

    public void OnDisable() => this._canvasRenderer.Clear();

    private void SetMesh()
    {
        // Cleared first, so a missing mesh or material leaves nothing drawn rather than stale
        // geometry.
        this._canvasRenderer.Clear();
        if (!((UnityEngine.Object)this._mesh != (UnityEngine.Object)null) || !((UnityEngine.Object)this._material != (UnityEngine.Object)null))
            return;
        this._canvasRenderer.SetMaterial(this._material, (UnityEngine.Texture)null);
        this._canvasRenderer.SetMesh(this._mesh);
    }
}
