/*
 * Declares one Addressables asset reference type per effect component kind. Each is a bare
 * AssetReference subclass with no members of its own, so fields for different effect kinds have
 * distinct types.
 */
using System;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares
{
    // References to effect prefabs by guid, one kind per effect component.
    [Serializable] public sealed class ComponentReferenceFxController : AssetReference { }
    [Serializable] public sealed class ComponentReferenceFxDamageVictim : AssetReference { }
    [Serializable] public sealed class ComponentReferenceFxAbilityCast : AssetReference { }
    [Serializable] public sealed class ComponentReferenceFxAbilityImpact : AssetReference { }
    [Serializable] public sealed class ComponentReferenceFxStatusEffect : AssetReference { }
    [Serializable] public sealed class ComponentReferenceFxTotemAura : AssetReference { }
}
