/*
 * Searches the live decoration set for entities, matching either the tag on their loaded
 * DecorationData asset or their scriptable-object guid. Each search walks every decoration from
 * the decoration database and resolves the entity's guid through the scriptable-object database.
 * Tag searches also load the asset data from the asset library, and skip entities whose guid or
 * data cannot be resolved. Tag searches append to a list the caller supplies, while the guid
 * search returns the first match.
 */
using System.Collections.Generic;
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public static class  DecorationHelper
    {
        /// <summary>
        /// Appends matches without clearing results, so existing contents are kept and repeated
        /// calls accumulate.
        /// </summary>
        public static void FindDecorationsWithTag(
            DecorationTag decorationTag,
            DecorationDB.IReadonly decorationDbRo,
            ScriptableObjectDB.IReadonly scriptableObjectDbRo,
            AssetLibrary assetLibrary,
            List<EntityHandle> results)
        {
            DecorationDBResultCollection decorations = decorationDbRo.GetDecorations();
            foreach (EntityHandle entityHandle in decorations)
            {
                if (scriptableObjectDbRo.TryGetGuid(entityHandle, out string guid) &&
                    assetLibrary.TryGetData<DecorationData>(guid, out DecorationData data))
                {
                    if (data.DecorationTag == decorationTag)
                    {
                        results.Add(entityHandle);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same tag filter as FindDecorationsWithTag, then maps each tagged decoration's
        /// world-board position to the chunk that contains it. Only decorations whose chunk equals
        /// chunkHandle are added. The chunk lookup runs only after the cheaper tag check passes.
        /// </summary>
        public static void FindDecorationsWithTagOnChunk(
            DecorationTag decorationTag,
            EntityHandle chunkHandle,
            DecorationDB.IReadonly decorationDbRo,
            WorldBoardDB.IReadonly worldBoardDbRo,
            WorldGenerationDB.IReadonly worldGenerationDbRo,
            ScriptableObjectDB.IReadonly scriptableObjectDbRo,
            AssetLibrary assetLibrary,
            List<EntityHandle> results)
        {
            DecorationDBResultCollection decorations = decorationDbRo.GetDecorations();
            foreach (EntityHandle entityHandle in decorations)
            {
                if (scriptableObjectDbRo.TryGetGuid(entityHandle, out string guid) &&
                    assetLibrary.TryGetData<DecorationData>(guid, out DecorationData data))
                {
                    if (data.DecorationTag == decorationTag)
                    {
                        if (ChunkHelper.ChunkContainingPosition(worldBoardDbRo.GetEntityPosition(entityHandle),
                                worldGenerationDbRo, worldBoardDbRo,
                                scriptableObjectDbRo, assetLibrary) == chunkHandle)
                        {
                            results.Add(entityHandle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first decoration whose guid equals guid using ordinal string equality, or
        /// EntityHandle.InvalidEntity when none match, so callers must compare against that value.
        /// </summary>
        public static EntityHandle FindDecorationWithSOGuid(string guid, 
            DecorationDB.IReadonly decorationDbRo,
            ScriptableObjectDB.IReadonly scriptableObjectDbRo)
        {
            DecorationDBResultCollection decorations = decorationDbRo.GetDecorations();
            foreach (EntityHandle entityHandle in decorations)
            {
                if (scriptableObjectDbRo.TryGetGuid(entityHandle, out string decorationGuid) && decorationGuid == guid)
                {
                    return entityHandle;
                }
            }

            return EntityHandle.InvalidEntity;
        }
    }
}
