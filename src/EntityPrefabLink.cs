/*
 * Links a prefab to its BaseData asset and exposes that data's Guid as the prefab's identifier.
 */
using LansaLix.Ares;
using UnityEngine;

public class EntityPrefabLink : MonoBehaviour, IGuid 
{
    [SerializeField] private BaseData baseData;
    [Tooltip("This prefab will be embedded inside a parent prefab and used as an alias.\n\nWill not be exported as a separate instance into the Visual layer when placed in a Chunk")]
    [Space]
    [SerializeField] private bool embeddedEntityAlias;

    public BaseData BaseData
    {
        get => baseData;
        set
        {
            // Assignment works only outside play mode; at runtime the setter throws so the link
            // stays fixed.
            if (!Application.isPlaying)
            {
                baseData = value;
            }
            else
            {
                throw new System.NotSupportedException("This is only exposed for editor functionality.");
            }
        }
    }
    public bool IsEmbeddedEntityAlias => embeddedEntityAlias;

    public string Guid
    {
        get
        {
            if (baseData != null)
            {
                return baseData.Guid;
            }

            // With no BaseData assigned, the Guid is an empty string rather than null.
            return string.Empty;
        }
    }
}
