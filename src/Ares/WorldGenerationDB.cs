using System;
using System.Collections.Generic;
using FixedPointy;
using FlatBuffers;
using UnityEngine;
using LansaLix;
using LansaLix.Ares.SharedSOs;
using LansaLix.Ares.WorldGen;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    // initial plan is to not release WorldGenData in production. So if we realize we can't run things fully clientside, we can contain the work here specifically. It's better than spreading potential server dependence all over FoundationCore
    public class WorldGenerationDB : IWorldStateSystem, IWorldStateSystemReadonly, IVerifyHash, WorldGenerationDB.IReadonly
    {
        public interface IReadonly
        {
            public string                   GetStageGuid();
            public int                      GetRNGSeed();
            public string                   GetStageObjectiveGuid();
            public List<EntityHandle>       GetActiveStageChunks();
            public FixVec2                  GetSpawnPosition();
            public Fix                      GetSpawnRotation();
            public bool                     GetHasEntity( EntityHandle entityHandle );
            public int                      GetMaxPlayerCount();
            public IReadOnlyList<string>    GetStageMutatorsGuids();

            public int                                 GetStageChallengeRating();
            public IReadOnlyList<ActiveStageChunkConnection> GetOutgoingBridgesForChunk( EntityHandle chunkEntityHandle );
            public IReadOnlyList<ActiveStageChunkConnection> GetOutgoingChunksForChunk( EntityHandle chunkEntityHandle );
            public int                                 GetNumOutgoingChunksForChunk( EntityHandle chunkEntityHandle );
            public bool                                GetChunkIsUnlocked( EntityHandle chunkEntityHandle );
            public bool                                GetChunkOutgoingConnectionsUnlocked( EntityHandle chunkEntityHandle );
            public int                                 GetChunkLayerRelativeToStageStart( EntityHandle chunkHandle );
            public int                                 GetChunkLayerAbsolute( EntityHandle chunkHandle );
            public int                                 GetCurrentTier();
            public EntityHandle                        GetLastUnlockedChunk();
            public string                              GetVillainGuid();
            public int                                 GetEncounterCountUntilForcedRandomUnitSpawn();
            public int                                 GetFinalVillainChallengeFightSpawnAttemptCounter();
            public bool                                GetFinalVillainChallengeFightOptionSeen();
            public int                                 GetCurrentRandomUnitSpawnCount();
            public bool                                TryGetCurrentDailyChallenge( out ActiveDailyChallenge.IReadonly result );
            public StageObjective                      GetStageObjective( AssetLibrary assetLibrary );
            public List<UsedSocketContent>             GetUsedSocketContents();
            public List<string>                        GetUsedEncounters();
            public int                                 GetCountGameplayTagUsed( string gameplayTag );
            public string                              GetChunkGameplayTag( EntityHandle chunkEntityHandle );
            public bool                                GetChunkChoiceMadeOnChunk( EntityHandle chunkHandle );
            public bool                                GetAllChunkChoicesUnlocked();
            public IReadOnlyCollection< string >       GetUsedChunks();
            public IReadOnlyList<string>               GetVisitedStages();
            public IReadOnlyList<string>               GetSeenStageChoices();
            public IReadOnlyList<string>               GetSelectedVisitedStageMutators();
            public IReadOnlyList< PendingChunkChoice.IReadonly > GetPendingChunkChoices();
            public bool TryGetPendingChunkChoiceForInteractable( EntityHandle interactableHandle, out PendingChunkChoice.IReadonly result );
            public bool                                GetIsRankedRun();
            public bool                                GetIsDailyChallenge();
            public bool                                GetAllowAllStagesCheat();
            public int                                 GetRunDifficultyLevel();
            public bool                                TryFindPendingVillain( string villainGuid, out PendingVillain.IReadonly result );
            public IReadOnlyList< ActiveDailyChallenge >      GetActiveDailyChallenges();
            public ActiveDailyChallenge.IReadonly      GetActiveDailyChallenge( int partySize );
            public int                                 GetAbsoluteLayerCounter();
            public IReadOnlyList< string >             GetDailyChallengeMutatorGuids();
            public WorldGenPartyInformation.IReadonly  GetPartyInformation();
            public int                                 GetDayOfYearRunStarted();
            public int GetNumEncountersCompletedThisStage();

        }

        private int rngSeed;
        private FixVec2 spawnPosition;
        private Fix spawnRotation;
        private int currentTier;
        private bool isRanked;
        private bool isDailyChallenge;
        private int runDifficultyLevel;
        private int encounterCountUntilForcedRandomUnitSpawn;
        private int encounterCountUntilAllowRandomUnitSpawn;
        private int currentRandomUnitSpawnCount;
        private int finalVillainChallengeFightSpawnAttemptCounter;
        private bool finalVillainChallengeFightOptionSeen;
        private int absoluteLayerCounter;
        private int numEncountersCompletedThisStage;

        private int dayOfYearRunStarted;

        // NOTE: Should never read or write value from this section since it was never meant to last this long. If you must write values here, make sure it at the same index as the DB you are changing, it's not used so it's fine. But don't murder me please.
        #region OBSOLETE DB Section

        private bool allChunkChoicesUnlocked;
        private bool cheatAllowAllStages;
        #endregion

        private RNG rng = new RNG( 0 );
        private List<ActiveStageChunk> activeStageChunks = new List<ActiveStageChunk>();
        [WsNotCopied] private EntityHandleCache<ActiveStageChunk> activeStageChunkCache;
        private List<PendingChunkChoice> pendingChunkChoices = new List<PendingChunkChoice>();
        private List<PendingVillain> pendingVillains = new List<PendingVillain>();
        private List<ActiveDailyChallenge> activeDailyChallenges = new List<ActiveDailyChallenge>();
        private ActiveDailyChallenge currentDailyChallenge = new ActiveDailyChallenge();

        private string                   stageGuid = string.Empty;
        private string                   stageObjectiveGuid = string.Empty;
        private int                      maxPlayerCount = 1;
        private int                      stageChallengeRating = 1;
        private EntityHandle             lastUnlockedChunk = EntityHandle.InvalidEntity;
        private List<string>             stageMutators = new List<string>();
        private List<string>             dailyChallengeMutatorDataGuids = new List<string>();
        private List<UsedSocketContent>  usedSocketContents           = new List<UsedSocketContent>();
        private List<string>             usedEncounters               = new List<string>();
        private List< UsedGameplayTag >  usedGameplayTags             = new List< UsedGameplayTag >();
        private List< string >           visitedStages                = new List< string >();
        private List< string >           seenStageChoices             = new List< string >();
        private List< string >           selectedVisitedStageMutators = new List< string >();
        private WorldGenPartyInformation partyInformation = new WorldGenPartyInformation();

        private List<string> usedChunks = new List<string>();
        private string villainGuid = string.Empty;


        public WorldGenerationDB()
        {
            activeStageChunkCache = new EntityHandleCache<ActiveStageChunk>( InitCache );
        }

        private void InitCache()
        {
            foreach ( var active in activeStageChunks )
            {
                activeStageChunkCache.Add( active.GetEntityHandle(), active );
            }
        }

        public int GetVerifyHash( VerifyHash hash )
        {
            hash.AdvanceList( activeStageChunks );
            hash.Advance( stageGuid );
            hash.Advance( stageObjectiveGuid );
            hash.Advance( spawnPosition );
            hash.Advance( spawnRotation );
            hash.Advance( maxPlayerCount );
            hash.Advance( rng );
            hash.Advance( lastUnlockedChunk );
            hash.AdvanceList( usedSocketContents );
            hash.AdvanceList( usedEncounters );
            hash.Advance( rngSeed );
            hash.AdvanceList( stageMutators );
            hash.AdvanceList( dailyChallengeMutatorDataGuids );
            hash.Advance( stageChallengeRating );
            hash.Advance( allChunkChoicesUnlocked );
            hash.Advance( cheatAllowAllStages );
            hash.AdvanceList( usedChunks );
            hash.AdvanceList( pendingChunkChoices );
            hash.AdvanceList( pendingVillains );
            hash.AdvanceList( activeDailyChallenges );
            hash.Advance( currentDailyChallenge );
            hash.AdvanceList( usedGameplayTags );
            hash.AdvanceList( visitedStages );
            hash.AdvanceList( seenStageChoices );
            hash.AdvanceList( selectedVisitedStageMutators );
            hash.Advance( isRanked );
            hash.Advance( isDailyChallenge );
            hash.Advance( runDifficultyLevel );
            hash.Advance( currentTier );
            hash.Advance( villainGuid );
            hash.Advance( encounterCountUntilForcedRandomUnitSpawn );
            hash.Advance( encounterCountUntilAllowRandomUnitSpawn );
            hash.Advance( currentRandomUnitSpawnCount );
            hash.Advance( finalVillainChallengeFightSpawnAttemptCounter );
            hash.Advance( finalVillainChallengeFightOptionSeen );
            hash.Advance( absoluteLayerCounter );
            hash.Advance( partyInformation );
            hash.Advance( dayOfYearRunStarted );
            hash.Advance( numEncountersCompletedThisStage );
            return hash.hash;
        }

        public WorldGenerationDB CopyTo( WorldGenerationDB copyTo )
        {
            copyTo.activeStageChunkCache.Clear();
            activeStageChunks.CopyTo( copyTo.activeStageChunks );
            copyTo.stageGuid = stageGuid;
            copyTo.stageObjectiveGuid = stageObjectiveGuid;
            copyTo.spawnPosition = spawnPosition;
            copyTo.spawnRotation = spawnRotation;
            copyTo.maxPlayerCount = maxPlayerCount;
            rng.CopyTo( copyTo.rng );
            copyTo.rngSeed = rngSeed;
            copyTo.lastUnlockedChunk = lastUnlockedChunk;
            usedSocketContents.CopyTo( copyTo.usedSocketContents );
            usedEncounters.ShallowCopyTo( copyTo.usedEncounters );
            stageMutators.ShallowCopyTo( copyTo.stageMutators );
            dailyChallengeMutatorDataGuids.ShallowCopyTo( copyTo.dailyChallengeMutatorDataGuids );
            copyTo.stageChallengeRating = stageChallengeRating;
            copyTo.allChunkChoicesUnlocked = allChunkChoicesUnlocked;
            copyTo.cheatAllowAllStages = cheatAllowAllStages;
            usedChunks.ShallowCopyTo( copyTo.usedChunks );
            pendingChunkChoices.CopyTo( copyTo.pendingChunkChoices );
            pendingVillains.CopyTo( copyTo.pendingVillains );
            activeDailyChallenges.CopyTo( copyTo.activeDailyChallenges );
            currentDailyChallenge.CopyTo( copyTo.currentDailyChallenge );
            usedGameplayTags.CopyTo( copyTo.usedGameplayTags );
            visitedStages.ShallowCopyTo( copyTo.visitedStages );
            seenStageChoices.ShallowCopyTo( copyTo.seenStageChoices );
            selectedVisitedStageMutators.ShallowCopyTo( copyTo.selectedVisitedStageMutators );
            copyTo.isRanked = isRanked;
            copyTo.isDailyChallenge = isDailyChallenge;
            copyTo.runDifficultyLevel = runDifficultyLevel;
            copyTo.currentTier = currentTier;
            copyTo.villainGuid = villainGuid;
            copyTo.encounterCountUntilForcedRandomUnitSpawn = encounterCountUntilForcedRandomUnitSpawn;
            copyTo.encounterCountUntilAllowRandomUnitSpawn = encounterCountUntilAllowRandomUnitSpawn;
            copyTo.currentRandomUnitSpawnCount = currentRandomUnitSpawnCount;
            copyTo.finalVillainChallengeFightSpawnAttemptCounter = finalVillainChallengeFightSpawnAttemptCounter;
            copyTo.finalVillainChallengeFightOptionSeen = finalVillainChallengeFightOptionSeen;
            copyTo.absoluteLayerCounter = absoluteLayerCounter;
            partyInformation.CopyTo( copyTo.partyInformation );
            copyTo.dayOfYearRunStarted = dayOfYearRunStarted;
            copyTo.numEncountersCompletedThisStage = numEncountersCompletedThisStage;

            return copyTo;
        }

        public RNG GetRNG() { return rng; }

        public void SetRNGSeed( int seed )
        {
            rngSeed = seed;
            rng.Reset( seed );
        }

        public int GetRNGSeed() { return rngSeed; }

        public string GetStageGuid()                     { return stageGuid; }
        public void   SetStageGuid( string setStageGuid )
        {
            stageGuid = setStageGuid;
        }
        public void SetStageChallengeRating( int setStageChallengeRating )
        {
            stageChallengeRating = setStageChallengeRating;
        }
        public int GetStageChallengeRating()
        {
            return stageChallengeRating;
        }
        public void SetStageObjective( string setStageObjectiveGuid )
        {
            stageObjectiveGuid = setStageObjectiveGuid;
        }
        public string GetStageObjectiveGuid()
        {
            return stageObjectiveGuid;
        }
        public StageObjective GetStageObjective( AssetLibrary assetLibrary )
        {
            if ( string.IsNullOrEmpty( stageObjectiveGuid ) )
                return null;
            
            return assetLibrary.TryGetData<StageObjective>( stageObjectiveGuid, out var result, true ) ? result : null;
        }
        public void SetSpawnPosition( FixVec2 setSpawnPosition ) { spawnPosition = setSpawnPosition; }
        public void SetSpawnRotation( Fix setSpawnRotation )     { spawnRotation = setSpawnRotation; }

        public List<EntityHandle> GetActiveStageChunks()
        {
            // Might be good to just return the list of ActiveStageChunks, but I don't want to bloat Presentation with too
            // much world access, my guess is it's not the end of the world to return an EntityHandle and probably
            // preferrable if your mod wants to do something similar for memory safety 
            List<EntityHandle> handles = new List<EntityHandle>();
            foreach ( var active in activeStageChunks )
            {
                handles.Add( active.GetEntityHandle() );
            }
            return handles;
        }

        private delegate T ActiveStageChunkPropertyRetrievalDelegate<T>( ActiveStageChunk chunk );
        private T GetPropertyFromActiveStageChunk<T>( EntityHandle chunkHandle,
                                                      ActiveStageChunkPropertyRetrievalDelegate<T> propertyRetriever,
                                                      T defaultValue )
        {
            var activeStageChunk = ActiveStageChunkWithHandle( chunkHandle );
            if ( activeStageChunk != null )
            {
                return propertyRetriever( activeStageChunk );
            }

            return defaultValue;
        }

        private delegate void ActiveStageChunkPropertySetterDelegate( ActiveStageChunk chunk );
        private void SetPropertyOnActiveStageChunk( EntityHandle chunkHandle,
                                                    ActiveStageChunkPropertySetterDelegate propertySetter )
        {
            var activeStageChunk = ActiveStageChunkWithHandle( chunkHandle );
            if ( activeStageChunk != null )
            {
                propertySetter( activeStageChunk );
            }
        }

        private delegate T StageProgressionPropertyRetrievalDelegate<T>( StageProgressionDefinition data );

        public int GetMaxPlayerCount()
        {
            return maxPlayerCount;
        }

        public void SetMaxPlayerCount( int setMaxPlayerCount )
        {
            maxPlayerCount = setMaxPlayerCount;
        }

        public void AddOutgoingBridgeToChunk( EntityHandle chunkEntityHandle,
                                              EntityHandle outgoingBridgeEntityHandle,
                                              StageWalkDirection direction )
        {
            SetPropertyOnActiveStageChunk( chunkEntityHandle,
                                           delegate( ActiveStageChunk chunk )
                                           {
                                               chunk.AddOutgoingBridge( new ActiveStageChunkConnection(
                                                                            outgoingBridgeEntityHandle, direction ) );
                                           } );
        }

        public void AddOutgoingChunkToChunk( EntityHandle chunkEntityHandle,
                                             EntityHandle outgoingChunkEntityHandle,
                                             StageWalkDirection direction )
        {
            SetPropertyOnActiveStageChunk( chunkEntityHandle,
                                           delegate( ActiveStageChunk chunk )
                                           {
                                               chunk.AddOutgoingChunk( new ActiveStageChunkConnection(
                                                                           outgoingChunkEntityHandle, direction ) );
                                           } );
        }
        public void RegisterEntity( EntityHandle entityHandle )
        {
            if ( GetHasEntity( entityHandle ) )
                return;

            var active = new ActiveStageChunk( entityHandle, new List<string>(),
                                               new List<ActiveStageChunkConnection>(),
                                               new List<ActiveStageChunkConnection>(),
                                               false, false, -1, 0, 0 );
            activeStageChunks.Add( active );
            activeStageChunkCache.Add( entityHandle, active );
        }

        public void UnregisterEntity( EntityHandle entityHandle )
        {
            var chunkWithHandle = ActiveStageChunkWithHandle( entityHandle );
            if ( chunkWithHandle != null )
            {
                activeStageChunks.Remove( chunkWithHandle );
                activeStageChunkCache.Remove( entityHandle );
            }
        }

        /// <summary>
        ///  This uses a cache <see cref="EntityHandleCache"/> be very mindful of using this while we are iterating
        /// </summary>
        /// <param name="entityHandle"></param>
        /// <returns></returns>
        public bool GetHasEntity( EntityHandle entityHandle ) { return ActiveStageChunkWithHandle( entityHandle ) != null; }

        private ActiveStageChunk ActiveStageChunkWithHandle( EntityHandle entityHandle ) { return activeStageChunkCache.Get( entityHandle ); }

        public void SetChunkIsUnlocked( EntityHandle chunkEntityHandle, bool isUnlocked )
        {
            SetPropertyOnActiveStageChunk( chunkEntityHandle,
                                           delegate( ActiveStageChunk chunk ) { chunk.SetIsUnlocked( isUnlocked ); } );
        }

        public bool GetChunkIsUnlocked( EntityHandle chunkEntityHandle )
        {
            return GetPropertyFromActiveStageChunk( chunkEntityHandle,
                                                    delegate( ActiveStageChunk chunk ) {
                                                        return chunk.IsUnlocked();
                                                    },
                                                    false );
        }

        public bool GetChunkOutgoingConnectionsUnlocked( EntityHandle chunkEntityHandle )
        {
            return GetPropertyFromActiveStageChunk( chunkEntityHandle,
                                                    delegate( ActiveStageChunk chunk ) {
                                                        return chunk.AreOutgoingConnectionsUnlocked();
                                                    },
                                                    false );
        }

        public void SetChunkOutgoingConnectionsUnlocked( EntityHandle chunkEntityHandle, bool unlocked )
        {
            SetPropertyOnActiveStageChunk( chunkEntityHandle,
                                           delegate( ActiveStageChunk chunk )
                                           {
                                               chunk.SetAreOutgoingConnectionsUnlocked( unlocked );
                                           } );
        }

        public IReadOnlyList<ActiveStageChunkConnection> GetOutgoingBridgesForChunk( EntityHandle chunkEntityHandle )
        {
            return GetPropertyFromActiveStageChunk( chunkEntityHandle,
                                                    delegate( ActiveStageChunk chunk ) {
                                                        return chunk.GetOutgoingBridges();
                                                    },
                                                    new List<ActiveStageChunkConnection>() );
        }

        public IReadOnlyList<ActiveStageChunkConnection> GetOutgoingChunksForChunk( EntityHandle chunkEntityHandle )
        {
            return GetPropertyFromActiveStageChunk( chunkEntityHandle,
                                                    delegate( ActiveStageChunk chunk ) {
                                                        return chunk.GetOutgoingChunks();
                                                    },
                                                    new List<ActiveStageChunkConnection>() );
        }

        public int GetNumOutgoingChunksForChunk( EntityHandle chunkEntityHandle )
        {
            return GetPropertyFromActiveStageChunk( chunkEntityHandle,
                                                    delegate( ActiveStageChunk chunk ) {
                                                        return chunk.GetOutgoingChunks().Count;
                                                    },
                                                    0 );
        }

        public FixVec2 GetSpawnPosition() { return spawnPosition; }
        public Fix     GetSpawnRotation() { return spawnRotation; }

        public EntityHandle GetLastUnlockedChunk()
        {
            return lastUnlockedChunk;
        }

        public void SetLastUnlockedChunk( EntityHandle chunkEntityHandle )
        {
            lastUnlockedChunk = chunkEntityHandle;
        }

        public int GetChunkLayerRelativeToStageStart( EntityHandle chunkEntityHandle )
        {
            return GetPropertyFromActiveStageChunk( chunkEntityHandle,
                                                    delegate( ActiveStageChunk chunk ) {
                                                        return chunk.GetRelativeLayer();
                                                    },
                                                    -1 );
        }

        public void SetChunkLayerRelativeToStageStart( EntityHandle chunkHandle, int layer )
        {
            SetPropertyOnActiveStageChunk( chunkHandle,
                                           delegate( ActiveStageChunk chunk ) { chunk.SetRelativeLayer( layer ); } );
        }

        public void ResetNumEncountersCompletedThisStage()
        {
            numEncountersCompletedThisStage = 0;
        }

        public void IncrementNumEncountersCompletedThisStage()
        {
            numEncountersCompletedThisStage++;
        }
        public int GetNumEncountersCompletedThisStage()
        {
            return numEncountersCompletedThisStage;
        }
        
        public void IncrementAbsoluteLayerCounter()
        {
            absoluteLayerCounter++;
        }

        public int GetAbsoluteLayerCounter()
        {
            return absoluteLayerCounter;
        }


        public int GetChunkLayerAbsolute( EntityHandle chunkEntityHandle )
        {
            return GetPropertyFromActiveStageChunk( chunkEntityHandle,
                                                    delegate( ActiveStageChunk chunk ) {
                                                        return chunk.GetAbsoluteLayer();
                                                    },
                                                    -1 );
        }

        public void SetChunkLayerAbsolute( EntityHandle chunkEntityHandle, int layer )
        {
            SetPropertyOnActiveStageChunk( chunkEntityHandle,
                                           delegate( ActiveStageChunk chunk ) { chunk.SetAbsoluteLayer( layer ); } );
        }

        public int GetCurrentTier()
        {
            return currentTier;
        }

        public void IncrementCurrentTier()
        {
            currentTier++;
        }

        public void SetCurrentTier( int tier )
        {
            currentTier = tier;
        }

        public string GetChunkGameplayTag( EntityHandle chunkEntityHandle )
        {
            return GetPropertyFromActiveStageChunk( chunkEntityHandle,
                                                    delegate( ActiveStageChunk chunk ) {
                                                        return chunk.GetGameplayTag();
                                                    },
                                                    string.Empty );
        }

        public void SetChunkGameplayTag( EntityHandle chunkHandle, string gameplayTag )
        {
            SetPropertyOnActiveStageChunk( chunkHandle,
                                           delegate( ActiveStageChunk chunk ) { chunk.SetGameplayTag( gameplayTag ); } );
        }

        public List<UsedSocketContent>            GetUsedSocketContents() { return usedSocketContents; }
        public void SetUsedSocketContents( List<UsedSocketContent> setUsedSocketContents ) { usedSocketContents = new List<UsedSocketContent>( setUsedSocketContents ); }
        public List<string>                       GetUsedEncounters() { return usedEncounters; }
        public void                               SetUsedEncounters( List<string> setUsedEncounters ) { usedEncounters = new List<string>( setUsedEncounters ); }

        // StageMutator methods
        public void SetStageMutators( List<string> setStageMutators ) { stageMutators = setStageMutators; }
        public IReadOnlyList<string> GetStageMutatorsGuids() { return stageMutators; }
        public void AddStageMutatorsGuid( string setStageMutatorGuid )
        {
            if ( stageMutators.Contains( setStageMutatorGuid ) )
            {
                return;
            }
            
            stageMutators.Add( setStageMutatorGuid );
        }
        public IReadOnlyList<string> GetDailyChallengeMutatorGuids() { return dailyChallengeMutatorDataGuids; }
        public void AddDailyChallengeMutator( string setDailyChallengeMutatorDataGuid ) { dailyChallengeMutatorDataGuids.Add( setDailyChallengeMutatorDataGuid ); }

        public void IncrementGameplayTagUsed( string gameplayTag )
        {
            foreach ( var usedGameplayTag in usedGameplayTags )
            {
                if ( gameplayTag == usedGameplayTag.GetGameplayTag() )
                {
                    usedGameplayTag.IncrementCount();
                    return;
                }
            }

            var usedTag = new UsedGameplayTag( gameplayTag );
            usedGameplayTags.Add( usedTag );
            usedTag.IncrementCount();
        }

        public int GetCountGameplayTagUsed( string gameplayTag )
        {
            foreach ( var usedGameplayTag in usedGameplayTags )
            {
                if ( gameplayTag == usedGameplayTag.GetGameplayTag() )
                {
                    return usedGameplayTag.GetCount();
                }
            }

            return 0;
        }

        public bool GetChunkChoiceMadeOnChunk( EntityHandle chunkHandle )
        {
            return GetPropertyFromActiveStageChunk( chunkHandle,
                                                    delegate( ActiveStageChunk i ) {
                                                        return i.GetChunkChoiceMadeOnThisChunk();
                                                    },
                                                    false );
        }

        public void SetChunkChoiceMadeOnChunk( EntityHandle chunkHandle, bool chunkChoiceMade )
        {
            SetPropertyOnActiveStageChunk( chunkHandle,
                                           delegate( ActiveStageChunk i )
                                           {
                                               i.SetChunkChoiceMadeOnThisChunk( chunkChoiceMade );
                                           } );
        }

        public bool GetAllChunkChoicesUnlocked()
        {
            return allChunkChoicesUnlocked;
        }

        public bool GetAllowAllStagesCheat()
        {
            return cheatAllowAllStages;
        }

        public void CheatSetAllowAllStages( bool setAllowAllStages )
        {
            cheatAllowAllStages = setAllowAllStages;
        }

        public void SetAllChunkChoicesUnlocked( bool setAllChunkChoicesUnlocked )
        {
            allChunkChoicesUnlocked = setAllChunkChoicesUnlocked;
        }

        public void AddUsedChunk( string chunkGuid )
        {
            usedChunks.Add( chunkGuid );
        }

        public void RemoveChunksFromUsedList( List< string > chunkGuids )
        {
            usedChunks.RemoveAll( i => chunkGuids.Contains( i ) );
        }

        public void ClearUsedChunks()
        {
            usedChunks.Clear();
        }

        public IReadOnlyCollection< string > GetUsedChunks()
        {
            return usedChunks;
        }

        public void AddVisitedStage( string stageGuid )
        {
            visitedStages.Add( stageGuid );
        }

        public IReadOnlyList< string > GetVisitedStages()
        {
            return visitedStages;
        }

        public void AddSeenStageChoice( string stageGuid )
        {
            seenStageChoices.Add( stageGuid );
        }

        public IReadOnlyList< string > GetSeenStageChoices()
        {
            return seenStageChoices;
        }

        public void AddSelectedVisitedStageMutator( string mutatorGuid )
        {
            selectedVisitedStageMutators.Add( mutatorGuid );
        }

        public IReadOnlyList< string > GetSelectedVisitedStageMutators()
        {
            return selectedVisitedStageMutators;
        }

        public void ClearUsedGameplayTags()
        {
            usedGameplayTags.Clear();
        }

        public void AddPendingChunkChoice( EntityHandle interactableHandle,
                                           string       chunkGuid,
                                           string       gameplayTag,
                                           List<string> combatRewardInteractables )
        {
            pendingChunkChoices.Add( new PendingChunkChoice( interactableHandle,
                                                             chunkGuid,
                                                             gameplayTag,
                                                             combatRewardInteractables ) );
        }

        public bool TryGetPendingChunkChoiceForInteractable( EntityHandle interactableHandle, out PendingChunkChoice.IReadonly result )
        {
            foreach ( var i in pendingChunkChoices )
            {
                if ( i.GetInteractableHandle() == interactableHandle )
                {
                    result = i;
                    return true;
                }
            }

            result = null;
            return false;
        }

        public void SetInteractableForPendingChunkChoice( string chunkGuid, EntityHandle interactableHandle )
        {
            foreach ( var i in pendingChunkChoices )
            {
                if ( i.GetChunkGuid() == chunkGuid )
                {
                    i.SetInteractableHandle( interactableHandle );
                }
            }
        }

        public bool TryGetPendingChunkChoiceForChunkGuid( string chunkGuid, out PendingChunkChoice result )
        {
            foreach ( var i in pendingChunkChoices )
            {
                if ( i.GetChunkGuid() == chunkGuid )
                {
                    result = i;
                    return true;
                }
            }

            result = null;
            return false;
        }

        public IReadOnlyList< PendingChunkChoice.IReadonly > GetPendingChunkChoices()
        {
            return pendingChunkChoices;
        }

        public bool TryGetPendingChunkChoiceForInteractable( EntityHandle interactableHandle, out string chunkGuid )
        {
            foreach ( var pendingChunkChoice in pendingChunkChoices )
            {
                if ( pendingChunkChoice.GetInteractableHandle() == interactableHandle )
                {
                    chunkGuid = pendingChunkChoice.GetChunkGuid();
                    return true;
                }
            }

            chunkGuid = null;
            return false;
        }

        public void AddPendingVillain( string villainGuid )
        {
            pendingVillains.Add( new PendingVillain( villainGuid ) );
        }

        public bool TryFindPendingVillain( string villainGuid, out PendingVillain.IReadonly result )
        {
            foreach ( var pv in pendingVillains )
            {
                if ( pv.GetVillainGuid() == villainGuid )
                {
                    result = pv;
                    return true;
                }
            }

            result = null;
            return false;
        }

        public void ClearPendingVillains()
        {
            pendingVillains.Clear();
        }

        public void SetRunDifficultyLevel( int setRunDifficultyLevel ) { runDifficultyLevel = setRunDifficultyLevel; }
        public void SetIsRanked( bool setIsRanked )                    { isRanked = setIsRanked; }
        public bool GetIsRankedRun()                                     { return isRanked; }
        public void SetActiveDailyChallenges(List<ActiveDailyChallenge> setActiveDailyChallenges) {
            activeDailyChallenges = new List<ActiveDailyChallenge>( setActiveDailyChallenges );
        }
        public IReadOnlyList< ActiveDailyChallenge > GetActiveDailyChallenges()
        {
            return activeDailyChallenges;
        }
        public ActiveDailyChallenge.IReadonly GetActiveDailyChallenge( int partySize )
        {
            foreach ( var activeDailyChallenge in activeDailyChallenges )
            {
                if ( activeDailyChallenge.GetPartySize() == partySize )
                {
                    return activeDailyChallenge;
                }
            }
            return null;
        }
        public void SetCurrentDailyChallenge( ActiveDailyChallenge setCurrentDailyChallenge) { currentDailyChallenge = setCurrentDailyChallenge; }
        
        public bool TryGetCurrentDailyChallenge( out ActiveDailyChallenge.IReadonly result ) {
            result = currentDailyChallenge;
            return isDailyChallenge;
        }
        public void SetIsDailyChallenge( bool setIsDailyChallenge )    { isDailyChallenge = setIsDailyChallenge; }
        public bool GetIsDailyChallenge()                              { return isDailyChallenge; }
        public int  GetRunDifficultyLevel()                           { return runDifficultyLevel; }

        public void ClearPendingChunkChoices()
        {
            pendingChunkChoices.Clear();
        }

        public void SetVillainGuid( string setVillainGuid )
        {
            villainGuid = setVillainGuid;
        }

        public string GetVillainGuid()
        {
            return villainGuid;
        }

        public void SetEncounterCountUntilForcedRandomUnitSpawn( int setValue )
        {
            encounterCountUntilForcedRandomUnitSpawn = setValue;
        }

        public int GetEncounterCountUntilForcedRandomUnitSpawn()
        {
            return encounterCountUntilForcedRandomUnitSpawn;
        }

        public void SetEncounterCountUntilAllowRandomUnitSpawn( int setValue )
        {
            encounterCountUntilAllowRandomUnitSpawn = setValue;
        }

        public int GetEncounterCountUntilAllowRandomUnitSpawn()
        {
            return encounterCountUntilAllowRandomUnitSpawn;
        }

        public void SetCurrentRandomUnitSpawnCount( int setValue )
        {
            currentRandomUnitSpawnCount = setValue;
        }

        public int GetCurrentRandomUnitSpawnCount()
        {
            return currentRandomUnitSpawnCount;
        }

        public void SetPartyInformation( WorldGenPartyInformation setPartyInformation )
        {
            partyInformation = setPartyInformation;
        }

        public WorldGenPartyInformation.IReadonly GetPartyInformation()
        {
            return partyInformation;
        }

        public void SetDayOfYearRunStarted( int dayOfYear )
        {
            dayOfYearRunStarted = dayOfYear;
        }

        public int GetDayOfYearRunStarted()
        {
            return dayOfYearRunStarted;
        }

        public int GetFinalVillainChallengeFightSpawnAttemptCounter()
        {
            return finalVillainChallengeFightSpawnAttemptCounter;
        }

        public void SetFinalVillainChallengeFightSpawnAttemptCounter( int setCounter )
        {
            finalVillainChallengeFightSpawnAttemptCounter = setCounter;
        }

        public bool GetFinalVillainChallengeFightOptionSeen()
        {
            return finalVillainChallengeFightOptionSeen;
        }

        public void SetFinalVillainChallengeFightOptionSeen( bool seen )
        {
            finalVillainChallengeFightOptionSeen = seen;
        }

        // NOTE: vvv AUTO-GENERATED FLATBUFFERS CODE DO NOT MODIFY vvv
        public struct FbWorldGenerationDB : FlatBuffers.IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public static void ValidateVersion() { FlatBuffers.FlatBufferConstants.FLATBUFFERS_1_12_0(); }
            public static WorldGenerationDB.FbWorldGenerationDB GetRootAsFbWorldGenerationDB(FlatBuffers.ByteBuffer _bb) { return GetRootAsFbWorldGenerationDB(_bb, new WorldGenerationDB.FbWorldGenerationDB()); }
            public static WorldGenerationDB.FbWorldGenerationDB GetRootAsFbWorldGenerationDB(FlatBuffers.ByteBuffer _bb, WorldGenerationDB.FbWorldGenerationDB obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }
            public WorldGenerationDB.FbWorldGenerationDB __assign(int _i, FlatBuffers.ByteBuffer _bb) { __init(_i, _bb); return this; }

            public RNG.FbRNG? Rng { get { int o = __p.__offset(4); return o != 0 ? (RNG.FbRNG?)(new RNG.FbRNG()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
            public int RngSeed { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public ActiveStageChunk.FbActiveStageChunk? ActiveStageChunks(int j) { int o = __p.__offset(8); return o != 0 ? (ActiveStageChunk.FbActiveStageChunk?)(new ActiveStageChunk.FbActiveStageChunk()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
            public int ActiveStageChunksLength { get { int o = __p.__offset(8); return o != 0 ? __p.__vector_len(o) : 0; } }
            public string StageGuid { get { int o = __p.__offset(10); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            #if ENABLE_SPAN_T
            public Span<byte> GetStageGuidBytes() { return __p.__vector_as_span<byte>(10, 1); }
            #else
            public ArraySegment<byte>? GetStageGuidBytes() { return __p.__vector_as_arraysegment(10); }
            #endif
            public byte[] GetStageGuidArray() { return __p.__vector_as_array<byte>(10); }
            public string StageObjectiveGuid { get { int o = __p.__offset(12); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            #if ENABLE_SPAN_T
            public Span<byte> GetStageObjectiveGuidBytes() { return __p.__vector_as_span<byte>(12, 1); }
            #else
            public ArraySegment<byte>? GetStageObjectiveGuidBytes() { return __p.__vector_as_arraysegment(12); }
            #endif
            public byte[] GetStageObjectiveGuidArray() { return __p.__vector_as_array<byte>(12); }
            public int StageChallengeRating { get { int o = __p.__offset(14); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public FixedPointy.FixVec2.FbFixVec2? SpawnPosition { get { int o = __p.__offset(16); return o != 0 ? (FixedPointy.FixVec2.FbFixVec2?)(new FixedPointy.FixVec2.FbFixVec2()).__assign(o + __p.bb_pos, __p.bb) : null; } }
            public FixedPointy.Fix.FbFix? SpawnRotation { get { int o = __p.__offset(18); return o != 0 ? (FixedPointy.Fix.FbFix?)(new FixedPointy.Fix.FbFix()).__assign(o + __p.bb_pos, __p.bb) : null; } }
            public int MaxPlayerCount { get { int o = __p.__offset(20); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public EntityHandle.FbEntityHandle? LastUnlockedChunk { get { int o = __p.__offset(22); return o != 0 ? (EntityHandle.FbEntityHandle?)(new EntityHandle.FbEntityHandle()).__assign(o + __p.bb_pos, __p.bb) : null; } }
            public string StageMutators(int j) { int o = __p.__offset(24); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
            public int StageMutatorsLength { get { int o = __p.__offset(24); return o != 0 ? __p.__vector_len(o) : 0; } }
            public bool AllChunkChoicesUnlocked { get { int o = __p.__offset(26); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
            public bool CheatAllowAllStages { get { int o = __p.__offset(28); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
            public int CurrentTier { get { int o = __p.__offset(30); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public bool IsRanked { get { int o = __p.__offset(32); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
            public bool IsDailyChallenge { get { int o = __p.__offset(34); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
            public int RunDifficultyLevel { get { int o = __p.__offset(36); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public WorldGenPartyInformation.FbWorldGenPartyInformation? PartyInformation { get { int o = __p.__offset(38); return o != 0 ? (WorldGenPartyInformation.FbWorldGenPartyInformation?)(new WorldGenPartyInformation.FbWorldGenPartyInformation()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
            public PendingChunkChoice.FbPendingChunkChoice? PendingChunkChoices(int j) { int o = __p.__offset(40); return o != 0 ? (PendingChunkChoice.FbPendingChunkChoice?)(new PendingChunkChoice.FbPendingChunkChoice()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
            public int PendingChunkChoicesLength { get { int o = __p.__offset(40); return o != 0 ? __p.__vector_len(o) : 0; } }
            public PendingVillain.FbPendingVillain? PendingVillains(int j) { int o = __p.__offset(42); return o != 0 ? (PendingVillain.FbPendingVillain?)(new PendingVillain.FbPendingVillain()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
            public int PendingVillainsLength { get { int o = __p.__offset(42); return o != 0 ? __p.__vector_len(o) : 0; } }
            public ActiveDailyChallenge.FbActiveDailyChallenge? ActiveDailyChallenges(int j) { int o = __p.__offset(44); return o != 0 ? (ActiveDailyChallenge.FbActiveDailyChallenge?)(new ActiveDailyChallenge.FbActiveDailyChallenge()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
            public int ActiveDailyChallengesLength { get { int o = __p.__offset(44); return o != 0 ? __p.__vector_len(o) : 0; } }
            public ActiveDailyChallenge.FbActiveDailyChallenge? CurrentDailyChallenge { get { int o = __p.__offset(46); return o != 0 ? (ActiveDailyChallenge.FbActiveDailyChallenge?)(new ActiveDailyChallenge.FbActiveDailyChallenge()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
            public UsedSocketContent.FbUsedSocketContent? UsedSocketContents(int j) { int o = __p.__offset(48); return o != 0 ? (UsedSocketContent.FbUsedSocketContent?)(new UsedSocketContent.FbUsedSocketContent()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
            public int UsedSocketContentsLength { get { int o = __p.__offset(48); return o != 0 ? __p.__vector_len(o) : 0; } }
            public string UsedEncounters(int j) { int o = __p.__offset(50); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
            public int UsedEncountersLength { get { int o = __p.__offset(50); return o != 0 ? __p.__vector_len(o) : 0; } }
            public string UsedChunks(int j) { int o = __p.__offset(52); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
            public int UsedChunksLength { get { int o = __p.__offset(52); return o != 0 ? __p.__vector_len(o) : 0; } }
            public UsedGameplayTag.FbUsedGameplayTag? UsedGameplayTags(int j) { int o = __p.__offset(54); return o != 0 ? (UsedGameplayTag.FbUsedGameplayTag?)(new UsedGameplayTag.FbUsedGameplayTag()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
            public int UsedGameplayTagsLength { get { int o = __p.__offset(54); return o != 0 ? __p.__vector_len(o) : 0; } }
            public string VisitedStages(int j) { int o = __p.__offset(56); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
            public int VisitedStagesLength { get { int o = __p.__offset(56); return o != 0 ? __p.__vector_len(o) : 0; } }
            public string SeenStageChoices(int j) { int o = __p.__offset(58); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
            public int SeenStageChoicesLength { get { int o = __p.__offset(58); return o != 0 ? __p.__vector_len(o) : 0; } }
            public string SelectedVisitedStageMutators(int j) { int o = __p.__offset(60); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
            public int SelectedVisitedStageMutatorsLength { get { int o = __p.__offset(60); return o != 0 ? __p.__vector_len(o) : 0; } }
            public string VillainGuid { get { int o = __p.__offset(62); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            #if ENABLE_SPAN_T
            public Span<byte> GetVillainGuidBytes() { return __p.__vector_as_span<byte>(62, 1); }
            #else
            public ArraySegment<byte>? GetVillainGuidBytes() { return __p.__vector_as_arraysegment(62); }
            #endif
            public byte[] GetVillainGuidArray() { return __p.__vector_as_array<byte>(62); }
            public int EncounterCountUntilForcedRandomUnitSpawn { get { int o = __p.__offset(64); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public int EncounterCountUntilAllowRandomUnitSpawn { get { int o = __p.__offset(66); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public int CurrentRandomUnitSpawnCount { get { int o = __p.__offset(68); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public int FinalVillainChallengeFightSpawnAttemptCounter { get { int o = __p.__offset(70); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public bool FinalVillainChallengeFightOptionSeen { get { int o = __p.__offset(72); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
            public int AbsoluteLayerCounter { get { int o = __p.__offset(74); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public string DailyChallengeMutatorDataGuids(int j) { int o = __p.__offset(76); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
            public int DailyChallengeMutatorDataGuidsLength { get { int o = __p.__offset(76); return o != 0 ? __p.__vector_len(o) : 0; } }
            public int DayOfYearRunStarted { get { int o = __p.__offset(78); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            public int NumEncountersCompletedThisStage { get { int o = __p.__offset(80); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

            public static FlatBuffers.Offset<WorldGenerationDB.FbWorldGenerationDB> CreateFbWorldGenerationDB(FlatBuffers.FlatBufferBuilder builder,
                IFlatBufferContext context,
                FlatBuffers.Offset<RNG.FbRNG> rngOffset = default(FlatBuffers.Offset<RNG.FbRNG>),
                int rngSeed = 0,
                FlatBuffers.VectorOffset activeStageChunksOffset = default(FlatBuffers.VectorOffset),
                FlatBuffers.StringOffset stageGuidOffset = default(FlatBuffers.StringOffset),
                FlatBuffers.StringOffset stageObjectiveGuidOffset = default(FlatBuffers.StringOffset),
                int stageChallengeRating = 0,
                FixedPointy.FixVec2 spawnPosition = default(FixedPointy.FixVec2),
                FixedPointy.Fix spawnRotation = default(FixedPointy.Fix),
                int maxPlayerCount = 0,
                EntityHandle lastUnlockedChunk = default(EntityHandle),
                FlatBuffers.VectorOffset stageMutatorsOffset = default(FlatBuffers.VectorOffset),
                bool allChunkChoicesUnlocked = false,
                bool cheatAllowAllStages = false,
                int currentTier = 0,
                bool isRanked = false,
                bool isDailyChallenge = false,
                int runDifficultyLevel = 0,
                FlatBuffers.Offset<WorldGenPartyInformation.FbWorldGenPartyInformation> partyInformationOffset = default(FlatBuffers.Offset<WorldGenPartyInformation.FbWorldGenPartyInformation>),
                FlatBuffers.VectorOffset pendingChunkChoicesOffset = default(FlatBuffers.VectorOffset),
                FlatBuffers.VectorOffset pendingVillainsOffset = default(FlatBuffers.VectorOffset),
                FlatBuffers.VectorOffset activeDailyChallengesOffset = default(FlatBuffers.VectorOffset),
                FlatBuffers.Offset<ActiveDailyChallenge.FbActiveDailyChallenge> currentDailyChallengeOffset = default(FlatBuffers.Offset<ActiveDailyChallenge.FbActiveDailyChallenge>),
                FlatBuffers.VectorOffset usedSocketContentsOffset = default(FlatBuffers.VectorOffset),
                FlatBuffers.VectorOffset usedEncountersOffset = default(FlatBuffers.VectorOffset),
                FlatBuffers.VectorOffset usedChunksOffset = default(FlatBuffers.VectorOffset),
                FlatBuffers.VectorOffset usedGameplayTagsOffset = default(FlatBuffers.VectorOffset),
                FlatBuffers.VectorOffset visitedStagesOffset = default(FlatBuffers.VectorOffset),
                FlatBuffers.VectorOffset seenStageChoicesOffset = default(FlatBuffers.VectorOffset),
                FlatBuffers.VectorOffset selectedVisitedStageMutatorsOffset = default(FlatBuffers.VectorOffset),
                FlatBuffers.StringOffset villainGuidOffset = default(FlatBuffers.StringOffset),
                int encounterCountUntilForcedRandomUnitSpawn = 0,
                int encounterCountUntilAllowRandomUnitSpawn = 0,
                int currentRandomUnitSpawnCount = 0,
                int finalVillainChallengeFightSpawnAttemptCounter = 0,
                bool finalVillainChallengeFightOptionSeen = false,
                int absoluteLayerCounter = 0,
                FlatBuffers.VectorOffset dailyChallengeMutatorDataGuidsOffset = default(FlatBuffers.VectorOffset),
                int dayOfYearRunStarted = 0,
                int numEncountersCompletedThisStage = 0) {
              builder.StartTable(39);
              WorldGenerationDB.FbWorldGenerationDB.AddNumEncountersCompletedThisStage(builder, numEncountersCompletedThisStage);
              WorldGenerationDB.FbWorldGenerationDB.AddDayOfYearRunStarted(builder, dayOfYearRunStarted);
              WorldGenerationDB.FbWorldGenerationDB.AddDailyChallengeMutatorDataGuids(builder, dailyChallengeMutatorDataGuidsOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddAbsoluteLayerCounter(builder, absoluteLayerCounter);
              WorldGenerationDB.FbWorldGenerationDB.AddFinalVillainChallengeFightSpawnAttemptCounter(builder, finalVillainChallengeFightSpawnAttemptCounter);
              WorldGenerationDB.FbWorldGenerationDB.AddCurrentRandomUnitSpawnCount(builder, currentRandomUnitSpawnCount);
              WorldGenerationDB.FbWorldGenerationDB.AddEncounterCountUntilAllowRandomUnitSpawn(builder, encounterCountUntilAllowRandomUnitSpawn);
              WorldGenerationDB.FbWorldGenerationDB.AddEncounterCountUntilForcedRandomUnitSpawn(builder, encounterCountUntilForcedRandomUnitSpawn);
              WorldGenerationDB.FbWorldGenerationDB.AddVillainGuid(builder, villainGuidOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddSelectedVisitedStageMutators(builder, selectedVisitedStageMutatorsOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddSeenStageChoices(builder, seenStageChoicesOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddVisitedStages(builder, visitedStagesOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddUsedGameplayTags(builder, usedGameplayTagsOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddUsedChunks(builder, usedChunksOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddUsedEncounters(builder, usedEncountersOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddUsedSocketContents(builder, usedSocketContentsOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddCurrentDailyChallenge(builder, currentDailyChallengeOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddActiveDailyChallenges(builder, activeDailyChallengesOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddPendingVillains(builder, pendingVillainsOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddPendingChunkChoices(builder, pendingChunkChoicesOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddPartyInformation(builder, partyInformationOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddRunDifficultyLevel(builder, runDifficultyLevel);
              WorldGenerationDB.FbWorldGenerationDB.AddCurrentTier(builder, currentTier);
              WorldGenerationDB.FbWorldGenerationDB.AddStageMutators(builder, stageMutatorsOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddLastUnlockedChunk(builder, EntityHandle.FbEntityHandle.Pack(builder, lastUnlockedChunk, context));
              WorldGenerationDB.FbWorldGenerationDB.AddMaxPlayerCount(builder, maxPlayerCount);
              WorldGenerationDB.FbWorldGenerationDB.AddSpawnRotation(builder, FixedPointy.Fix.FbFix.Pack(builder, spawnRotation, context));
              WorldGenerationDB.FbWorldGenerationDB.AddSpawnPosition(builder, FixedPointy.FixVec2.FbFixVec2.Pack(builder, spawnPosition, context));
              WorldGenerationDB.FbWorldGenerationDB.AddStageChallengeRating(builder, stageChallengeRating);
              WorldGenerationDB.FbWorldGenerationDB.AddStageObjectiveGuid(builder, stageObjectiveGuidOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddStageGuid(builder, stageGuidOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddActiveStageChunks(builder, activeStageChunksOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddRngSeed(builder, rngSeed);
              WorldGenerationDB.FbWorldGenerationDB.AddRng(builder, rngOffset);
              WorldGenerationDB.FbWorldGenerationDB.AddFinalVillainChallengeFightOptionSeen(builder, finalVillainChallengeFightOptionSeen);
              WorldGenerationDB.FbWorldGenerationDB.AddIsDailyChallenge(builder, isDailyChallenge);
              WorldGenerationDB.FbWorldGenerationDB.AddIsRanked(builder, isRanked);
              WorldGenerationDB.FbWorldGenerationDB.AddCheatAllowAllStages(builder, cheatAllowAllStages);
              WorldGenerationDB.FbWorldGenerationDB.AddAllChunkChoicesUnlocked(builder, allChunkChoicesUnlocked);
              return WorldGenerationDB.FbWorldGenerationDB.EndFbWorldGenerationDB(builder);
            }

            public static void StartFbWorldGenerationDB(FlatBuffers.FlatBufferBuilder builder) { builder.StartTable(39); }
            public static void AddRng(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.Offset<RNG.FbRNG> rngOffset) { builder.AddOffset(0, rngOffset.Value, 0); }
            public static void AddRngSeed(FlatBuffers.FlatBufferBuilder builder, int rngSeed) { builder.AddInt(1, rngSeed, 0); }
            public static void AddActiveStageChunks(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset activeStageChunksOffset) { builder.AddOffset(2, activeStageChunksOffset.Value, 0); }
            public static VectorOffset CreateActiveStageChunksVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<ActiveStageChunk.FbActiveStageChunk>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreateActiveStageChunksVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<ActiveStageChunk.FbActiveStageChunk>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartActiveStageChunksVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddStageGuid(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset stageGuidOffset) { builder.AddOffset(3, stageGuidOffset.Value, 0); }
            public static void AddStageObjectiveGuid(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset stageObjectiveGuidOffset) { builder.AddOffset(4, stageObjectiveGuidOffset.Value, 0); }
            public static void AddStageChallengeRating(FlatBuffers.FlatBufferBuilder builder, int stageChallengeRating) { builder.AddInt(5, stageChallengeRating, 0); }
            public static void AddSpawnPosition(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.Offset<FixedPointy.FixVec2.FbFixVec2> spawnPositionOffset) { builder.AddStruct(6, spawnPositionOffset.Value, 0); }
            public static void AddSpawnRotation(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.Offset<FixedPointy.Fix.FbFix> spawnRotationOffset) { builder.AddStruct(7, spawnRotationOffset.Value, 0); }
            public static void AddMaxPlayerCount(FlatBuffers.FlatBufferBuilder builder, int maxPlayerCount) { builder.AddInt(8, maxPlayerCount, 0); }
            public static void AddLastUnlockedChunk(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.Offset<EntityHandle.FbEntityHandle> lastUnlockedChunkOffset) { builder.AddStruct(9, lastUnlockedChunkOffset.Value, 0); }
            public static void AddStageMutators(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset stageMutatorsOffset) { builder.AddOffset(10, stageMutatorsOffset.Value, 0); }
            public static VectorOffset CreateStageMutatorsVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreateStageMutatorsVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartStageMutatorsVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddAllChunkChoicesUnlocked(FlatBuffers.FlatBufferBuilder builder, bool allChunkChoicesUnlocked) { builder.AddBool(11, allChunkChoicesUnlocked, false); }
            public static void AddCheatAllowAllStages(FlatBuffers.FlatBufferBuilder builder, bool cheatAllowAllStages) { builder.AddBool(12, cheatAllowAllStages, false); }
            public static void AddCurrentTier(FlatBuffers.FlatBufferBuilder builder, int currentTier) { builder.AddInt(13, currentTier, 0); }
            public static void AddIsRanked(FlatBuffers.FlatBufferBuilder builder, bool isRanked) { builder.AddBool(14, isRanked, false); }
            public static void AddIsDailyChallenge(FlatBuffers.FlatBufferBuilder builder, bool isDailyChallenge) { builder.AddBool(15, isDailyChallenge, false); }
            public static void AddRunDifficultyLevel(FlatBuffers.FlatBufferBuilder builder, int runDifficultyLevel) { builder.AddInt(16, runDifficultyLevel, 0); }
            public static void AddPartyInformation(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.Offset<WorldGenPartyInformation.FbWorldGenPartyInformation> partyInformationOffset) { builder.AddOffset(17, partyInformationOffset.Value, 0); }
            public static void AddPendingChunkChoices(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset pendingChunkChoicesOffset) { builder.AddOffset(18, pendingChunkChoicesOffset.Value, 0); }
            public static VectorOffset CreatePendingChunkChoicesVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<PendingChunkChoice.FbPendingChunkChoice>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreatePendingChunkChoicesVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<PendingChunkChoice.FbPendingChunkChoice>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartPendingChunkChoicesVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddPendingVillains(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset pendingVillainsOffset) { builder.AddOffset(19, pendingVillainsOffset.Value, 0); }
            public static VectorOffset CreatePendingVillainsVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<PendingVillain.FbPendingVillain>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreatePendingVillainsVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<PendingVillain.FbPendingVillain>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartPendingVillainsVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddActiveDailyChallenges(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset activeDailyChallengesOffset) { builder.AddOffset(20, activeDailyChallengesOffset.Value, 0); }
            public static VectorOffset CreateActiveDailyChallengesVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<ActiveDailyChallenge.FbActiveDailyChallenge>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreateActiveDailyChallengesVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<ActiveDailyChallenge.FbActiveDailyChallenge>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartActiveDailyChallengesVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddCurrentDailyChallenge(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.Offset<ActiveDailyChallenge.FbActiveDailyChallenge> currentDailyChallengeOffset) { builder.AddOffset(21, currentDailyChallengeOffset.Value, 0); }
            public static void AddUsedSocketContents(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset usedSocketContentsOffset) { builder.AddOffset(22, usedSocketContentsOffset.Value, 0); }
            public static VectorOffset CreateUsedSocketContentsVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<UsedSocketContent.FbUsedSocketContent>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreateUsedSocketContentsVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<UsedSocketContent.FbUsedSocketContent>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartUsedSocketContentsVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddUsedEncounters(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset usedEncountersOffset) { builder.AddOffset(23, usedEncountersOffset.Value, 0); }
            public static VectorOffset CreateUsedEncountersVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreateUsedEncountersVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartUsedEncountersVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddUsedChunks(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset usedChunksOffset) { builder.AddOffset(24, usedChunksOffset.Value, 0); }
            public static VectorOffset CreateUsedChunksVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreateUsedChunksVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartUsedChunksVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddUsedGameplayTags(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset usedGameplayTagsOffset) { builder.AddOffset(25, usedGameplayTagsOffset.Value, 0); }
            public static VectorOffset CreateUsedGameplayTagsVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<UsedGameplayTag.FbUsedGameplayTag>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreateUsedGameplayTagsVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<UsedGameplayTag.FbUsedGameplayTag>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartUsedGameplayTagsVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddVisitedStages(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset visitedStagesOffset) { builder.AddOffset(26, visitedStagesOffset.Value, 0); }
            public static VectorOffset CreateVisitedStagesVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreateVisitedStagesVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartVisitedStagesVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddSeenStageChoices(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset seenStageChoicesOffset) { builder.AddOffset(27, seenStageChoicesOffset.Value, 0); }
            public static VectorOffset CreateSeenStageChoicesVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreateSeenStageChoicesVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartSeenStageChoicesVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddSelectedVisitedStageMutators(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset selectedVisitedStageMutatorsOffset) { builder.AddOffset(28, selectedVisitedStageMutatorsOffset.Value, 0); }
            public static VectorOffset CreateSelectedVisitedStageMutatorsVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreateSelectedVisitedStageMutatorsVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartSelectedVisitedStageMutatorsVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddVillainGuid(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset villainGuidOffset) { builder.AddOffset(29, villainGuidOffset.Value, 0); }
            public static void AddEncounterCountUntilForcedRandomUnitSpawn(FlatBuffers.FlatBufferBuilder builder, int encounterCountUntilForcedRandomUnitSpawn) { builder.AddInt(30, encounterCountUntilForcedRandomUnitSpawn, 0); }
            public static void AddEncounterCountUntilAllowRandomUnitSpawn(FlatBuffers.FlatBufferBuilder builder, int encounterCountUntilAllowRandomUnitSpawn) { builder.AddInt(31, encounterCountUntilAllowRandomUnitSpawn, 0); }
            public static void AddCurrentRandomUnitSpawnCount(FlatBuffers.FlatBufferBuilder builder, int currentRandomUnitSpawnCount) { builder.AddInt(32, currentRandomUnitSpawnCount, 0); }
            public static void AddFinalVillainChallengeFightSpawnAttemptCounter(FlatBuffers.FlatBufferBuilder builder, int finalVillainChallengeFightSpawnAttemptCounter) { builder.AddInt(33, finalVillainChallengeFightSpawnAttemptCounter, 0); }
            public static void AddFinalVillainChallengeFightOptionSeen(FlatBuffers.FlatBufferBuilder builder, bool finalVillainChallengeFightOptionSeen) { builder.AddBool(34, finalVillainChallengeFightOptionSeen, false); }
            public static void AddAbsoluteLayerCounter(FlatBuffers.FlatBufferBuilder builder, int absoluteLayerCounter) { builder.AddInt(35, absoluteLayerCounter, 0); }
            public static void AddDailyChallengeMutatorDataGuids(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset dailyChallengeMutatorDataGuidsOffset) { builder.AddOffset(36, dailyChallengeMutatorDataGuidsOffset.Value, 0); }
            public static VectorOffset CreateDailyChallengeMutatorDataGuidsVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
            public static VectorOffset CreateDailyChallengeMutatorDataGuidsVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
            public static void StartDailyChallengeMutatorDataGuidsVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
            public static void AddDayOfYearRunStarted(FlatBuffers.FlatBufferBuilder builder, int dayOfYearRunStarted) { builder.AddInt(37, dayOfYearRunStarted, 0); }
            public static void AddNumEncountersCompletedThisStage(FlatBuffers.FlatBufferBuilder builder, int numEncountersCompletedThisStage) { builder.AddInt(38, numEncountersCompletedThisStage, 0); }
            public static Offset<WorldGenerationDB.FbWorldGenerationDB> EndFbWorldGenerationDB(FlatBuffers.FlatBufferBuilder builder) {
              int o = builder.EndTable();
              return new FlatBuffers.Offset<WorldGenerationDB.FbWorldGenerationDB>(o);
            }
            public WorldGenerationDB UnPack() {
              var _o = new WorldGenerationDB();
              this.UnPackTo(_o);
              return _o;
            }
            public WorldGenerationDB UnPackTo(WorldGenerationDB _o) {
              _o.rng = this.Rng.HasValue ? this.Rng.Value.UnPack() : null;
              _o.rngSeed = this.RngSeed;
              _o.activeStageChunks = new List<ActiveStageChunk>();
              for (var _j = 0; _j < this.ActiveStageChunksLength; ++_j) {_o.activeStageChunks.Add(this.ActiveStageChunks(_j).HasValue ? this.ActiveStageChunks(_j).Value.UnPack() : null);}
              _o.stageGuid = this.StageGuid;
              _o.stageObjectiveGuid = this.StageObjectiveGuid;
              _o.stageChallengeRating = this.StageChallengeRating;
              _o.spawnPosition = this.SpawnPosition.HasValue ? this.SpawnPosition.Value.UnPack() : new FixedPointy.FixVec2();
              _o.spawnRotation = this.SpawnRotation.HasValue ? this.SpawnRotation.Value.UnPack() : new FixedPointy.Fix();
              _o.maxPlayerCount = this.MaxPlayerCount;
              _o.lastUnlockedChunk = this.LastUnlockedChunk.HasValue ? this.LastUnlockedChunk.Value.UnPack() : new EntityHandle();
              _o.stageMutators = new List<string>();
              for (var _j = 0; _j < this.StageMutatorsLength; ++_j) {_o.stageMutators.Add(this.StageMutators(_j));}
              _o.allChunkChoicesUnlocked = this.AllChunkChoicesUnlocked;
              _o.cheatAllowAllStages = this.CheatAllowAllStages;
              _o.currentTier = this.CurrentTier;
              _o.isRanked = this.IsRanked;
              _o.isDailyChallenge = this.IsDailyChallenge;
              _o.runDifficultyLevel = this.RunDifficultyLevel;
              _o.partyInformation = this.PartyInformation.HasValue ? this.PartyInformation.Value.UnPack() : null;
              _o.pendingChunkChoices = new List<PendingChunkChoice>();
              for (var _j = 0; _j < this.PendingChunkChoicesLength; ++_j) {_o.pendingChunkChoices.Add(this.PendingChunkChoices(_j).HasValue ? this.PendingChunkChoices(_j).Value.UnPack() : null);}
              _o.pendingVillains = new List<PendingVillain>();
              for (var _j = 0; _j < this.PendingVillainsLength; ++_j) {_o.pendingVillains.Add(this.PendingVillains(_j).HasValue ? this.PendingVillains(_j).Value.UnPack() : null);}
              _o.activeDailyChallenges = new List<ActiveDailyChallenge>();
              for (var _j = 0; _j < this.ActiveDailyChallengesLength; ++_j) {_o.activeDailyChallenges.Add(this.ActiveDailyChallenges(_j).HasValue ? this.ActiveDailyChallenges(_j).Value.UnPack() : null);}
              _o.currentDailyChallenge = this.CurrentDailyChallenge.HasValue ? this.CurrentDailyChallenge.Value.UnPack() : null;
              _o.usedSocketContents = new List<UsedSocketContent>();
              for (var _j = 0; _j < this.UsedSocketContentsLength; ++_j) {_o.usedSocketContents.Add(this.UsedSocketContents(_j).HasValue ? this.UsedSocketContents(_j).Value.UnPack() : null);}
              _o.usedEncounters = new List<string>();
              for (var _j = 0; _j < this.UsedEncountersLength; ++_j) {_o.usedEncounters.Add(this.UsedEncounters(_j));}
              _o.usedChunks = new List<string>();
              for (var _j = 0; _j < this.UsedChunksLength; ++_j) {_o.usedChunks.Add(this.UsedChunks(_j));}
              _o.usedGameplayTags = new List<UsedGameplayTag>();
              for (var _j = 0; _j < this.UsedGameplayTagsLength; ++_j) {_o.usedGameplayTags.Add(this.UsedGameplayTags(_j).HasValue ? this.UsedGameplayTags(_j).Value.UnPack() : null);}
              _o.visitedStages = new List<string>();
              for (var _j = 0; _j < this.VisitedStagesLength; ++_j) {_o.visitedStages.Add(this.VisitedStages(_j));}
              _o.seenStageChoices = new List<string>();
              for (var _j = 0; _j < this.SeenStageChoicesLength; ++_j) {_o.seenStageChoices.Add(this.SeenStageChoices(_j));}
              _o.selectedVisitedStageMutators = new List<string>();
              for (var _j = 0; _j < this.SelectedVisitedStageMutatorsLength; ++_j) {_o.selectedVisitedStageMutators.Add(this.SelectedVisitedStageMutators(_j));}
              _o.villainGuid = this.VillainGuid;
              _o.encounterCountUntilForcedRandomUnitSpawn = this.EncounterCountUntilForcedRandomUnitSpawn;
              _o.encounterCountUntilAllowRandomUnitSpawn = this.EncounterCountUntilAllowRandomUnitSpawn;
              _o.currentRandomUnitSpawnCount = this.CurrentRandomUnitSpawnCount;
              _o.finalVillainChallengeFightSpawnAttemptCounter = this.FinalVillainChallengeFightSpawnAttemptCounter;
              _o.finalVillainChallengeFightOptionSeen = this.FinalVillainChallengeFightOptionSeen;
              _o.absoluteLayerCounter = this.AbsoluteLayerCounter;
              _o.dailyChallengeMutatorDataGuids = new List<string>();
              for (var _j = 0; _j < this.DailyChallengeMutatorDataGuidsLength; ++_j) {_o.dailyChallengeMutatorDataGuids.Add(this.DailyChallengeMutatorDataGuids(_j));}
              _o.dayOfYearRunStarted = this.DayOfYearRunStarted;
              _o.numEncountersCompletedThisStage = this.NumEncountersCompletedThisStage;
              return _o;
            }

            public static Offset<WorldGenerationDB.FbWorldGenerationDB> Pack(FlatBuffers.FlatBufferBuilder builder, WorldGenerationDB _o, IFlatBufferContext context) {
              if (_o == null) return default(FlatBuffers.Offset<WorldGenerationDB.FbWorldGenerationDB>);
              var _rng = _o.rng == null ? default(FlatBuffers.Offset<RNG.FbRNG>) : RNG.FbRNG.Pack(builder, _o.rng, context);
              var _activeStageChunks = default(FlatBuffers.VectorOffset);
              if (_o.activeStageChunks != null) {
                var __activeStageChunks = new FlatBuffers.Offset<ActiveStageChunk.FbActiveStageChunk>[_o.activeStageChunks.Count];
                for (var _j = 0; _j < __activeStageChunks.Length; ++_j) { __activeStageChunks[_j] = ActiveStageChunk.FbActiveStageChunk.Pack(builder, _o.activeStageChunks[_j], context); }
                _activeStageChunks = WorldGenerationDB.FbWorldGenerationDB.CreateActiveStageChunksVector(builder, context,__activeStageChunks);
              }
              var _stageGuid = _o.stageGuid == null ? default(FlatBuffers.StringOffset) : builder.CreateString(_o.stageGuid);
              var _stageObjectiveGuid = _o.stageObjectiveGuid == null ? default(FlatBuffers.StringOffset) : builder.CreateString(_o.stageObjectiveGuid);
              var _stageMutators = default(FlatBuffers.VectorOffset);
              if (_o.stageMutators != null) {
                var __stageMutators = new FlatBuffers.StringOffset[_o.stageMutators.Count];
                for (var _j = 0; _j < __stageMutators.Length; ++_j) { __stageMutators[_j] = builder.CreateString(_o.stageMutators[_j]); }
                _stageMutators = WorldGenerationDB.FbWorldGenerationDB.CreateStageMutatorsVector(builder, context,__stageMutators);
              }
              var _partyInformation = _o.partyInformation == null ? default(FlatBuffers.Offset<WorldGenPartyInformation.FbWorldGenPartyInformation>) : WorldGenPartyInformation.FbWorldGenPartyInformation.Pack(builder, _o.partyInformation, context);
              var _pendingChunkChoices = default(FlatBuffers.VectorOffset);
              if (_o.pendingChunkChoices != null) {
                var __pendingChunkChoices = new FlatBuffers.Offset<PendingChunkChoice.FbPendingChunkChoice>[_o.pendingChunkChoices.Count];
                for (var _j = 0; _j < __pendingChunkChoices.Length; ++_j) { __pendingChunkChoices[_j] = PendingChunkChoice.FbPendingChunkChoice.Pack(builder, _o.pendingChunkChoices[_j], context); }
                _pendingChunkChoices = WorldGenerationDB.FbWorldGenerationDB.CreatePendingChunkChoicesVector(builder, context,__pendingChunkChoices);
              }
              var _pendingVillains = default(FlatBuffers.VectorOffset);
              if (_o.pendingVillains != null) {
                var __pendingVillains = new FlatBuffers.Offset<PendingVillain.FbPendingVillain>[_o.pendingVillains.Count];
                for (var _j = 0; _j < __pendingVillains.Length; ++_j) { __pendingVillains[_j] = PendingVillain.FbPendingVillain.Pack(builder, _o.pendingVillains[_j], context); }
                _pendingVillains = WorldGenerationDB.FbWorldGenerationDB.CreatePendingVillainsVector(builder, context,__pendingVillains);
              }
              var _activeDailyChallenges = default(FlatBuffers.VectorOffset);
              if (_o.activeDailyChallenges != null) {
                var __activeDailyChallenges = new FlatBuffers.Offset<ActiveDailyChallenge.FbActiveDailyChallenge>[_o.activeDailyChallenges.Count];
                for (var _j = 0; _j < __activeDailyChallenges.Length; ++_j) { __activeDailyChallenges[_j] = ActiveDailyChallenge.FbActiveDailyChallenge.Pack(builder, _o.activeDailyChallenges[_j], context); }
                _activeDailyChallenges = WorldGenerationDB.FbWorldGenerationDB.CreateActiveDailyChallengesVector(builder, context,__activeDailyChallenges);
              }
              var _currentDailyChallenge = _o.currentDailyChallenge == null ? default(FlatBuffers.Offset<ActiveDailyChallenge.FbActiveDailyChallenge>) : ActiveDailyChallenge.FbActiveDailyChallenge.Pack(builder, _o.currentDailyChallenge, context);
              var _usedSocketContents = default(FlatBuffers.VectorOffset);
              if (_o.usedSocketContents != null) {
                var __usedSocketContents = new FlatBuffers.Offset<UsedSocketContent.FbUsedSocketContent>[_o.usedSocketContents.Count];
                for (var _j = 0; _j < __usedSocketContents.Length; ++_j) { __usedSocketContents[_j] = UsedSocketContent.FbUsedSocketContent.Pack(builder, _o.usedSocketContents[_j], context); }
                _usedSocketContents = WorldGenerationDB.FbWorldGenerationDB.CreateUsedSocketContentsVector(builder, context,__usedSocketContents);
              }
              var _usedEncounters = default(FlatBuffers.VectorOffset);
              if (_o.usedEncounters != null) {
                var __usedEncounters = new FlatBuffers.StringOffset[_o.usedEncounters.Count];
                for (var _j = 0; _j < __usedEncounters.Length; ++_j) { __usedEncounters[_j] = builder.CreateString(_o.usedEncounters[_j]); }
                _usedEncounters = WorldGenerationDB.FbWorldGenerationDB.CreateUsedEncountersVector(builder, context,__usedEncounters);
              }
              var _usedChunks = default(FlatBuffers.VectorOffset);
              if (_o.usedChunks != null) {
                var __usedChunks = new FlatBuffers.StringOffset[_o.usedChunks.Count];
                for (var _j = 0; _j < __usedChunks.Length; ++_j) { __usedChunks[_j] = builder.CreateString(_o.usedChunks[_j]); }
                _usedChunks = WorldGenerationDB.FbWorldGenerationDB.CreateUsedChunksVector(builder, context,__usedChunks);
              }
              var _usedGameplayTags = default(FlatBuffers.VectorOffset);
              if (_o.usedGameplayTags != null) {
                var __usedGameplayTags = new FlatBuffers.Offset<UsedGameplayTag.FbUsedGameplayTag>[_o.usedGameplayTags.Count];
                for (var _j = 0; _j < __usedGameplayTags.Length; ++_j) { __usedGameplayTags[_j] = UsedGameplayTag.FbUsedGameplayTag.Pack(builder, _o.usedGameplayTags[_j], context); }
                _usedGameplayTags = WorldGenerationDB.FbWorldGenerationDB.CreateUsedGameplayTagsVector(builder, context,__usedGameplayTags);
              }
              var _visitedStages = default(FlatBuffers.VectorOffset);
              if (_o.visitedStages != null) {
                var __visitedStages = new FlatBuffers.StringOffset[_o.visitedStages.Count];
                for (var _j = 0; _j < __visitedStages.Length; ++_j) { __visitedStages[_j] = builder.CreateString(_o.visitedStages[_j]); }
                _visitedStages = WorldGenerationDB.FbWorldGenerationDB.CreateVisitedStagesVector(builder, context,__visitedStages);
              }
              var _seenStageChoices = default(FlatBuffers.VectorOffset);
              if (_o.seenStageChoices != null) {
                var __seenStageChoices = new FlatBuffers.StringOffset[_o.seenStageChoices.Count];
                for (var _j = 0; _j < __seenStageChoices.Length; ++_j) { __seenStageChoices[_j] = builder.CreateString(_o.seenStageChoices[_j]); }
                _seenStageChoices = WorldGenerationDB.FbWorldGenerationDB.CreateSeenStageChoicesVector(builder, context,__seenStageChoices);
              }
              var _selectedVisitedStageMutators = default(FlatBuffers.VectorOffset);
              if (_o.selectedVisitedStageMutators != null) {
                var __selectedVisitedStageMutators = new FlatBuffers.StringOffset[_o.selectedVisitedStageMutators.Count];
                for (var _j = 0; _j < __selectedVisitedStageMutators.Length; ++_j) { __selectedVisitedStageMutators[_j] = builder.CreateString(_o.selectedVisitedStageMutators[_j]); }
                _selectedVisitedStageMutators = WorldGenerationDB.FbWorldGenerationDB.CreateSelectedVisitedStageMutatorsVector(builder, context,__selectedVisitedStageMutators);
              }
              var _villainGuid = _o.villainGuid == null ? default(FlatBuffers.StringOffset) : builder.CreateString(_o.villainGuid);
              var _dailyChallengeMutatorDataGuids = default(FlatBuffers.VectorOffset);
              if (_o.dailyChallengeMutatorDataGuids != null) {
                var __dailyChallengeMutatorDataGuids = new FlatBuffers.StringOffset[_o.dailyChallengeMutatorDataGuids.Count];
                for (var _j = 0; _j < __dailyChallengeMutatorDataGuids.Length; ++_j) { __dailyChallengeMutatorDataGuids[_j] = builder.CreateString(_o.dailyChallengeMutatorDataGuids[_j]); }
                _dailyChallengeMutatorDataGuids = WorldGenerationDB.FbWorldGenerationDB.CreateDailyChallengeMutatorDataGuidsVector(builder, context,__dailyChallengeMutatorDataGuids);
              }
              return CreateFbWorldGenerationDB(builder, context,
                  _rng,
                  _o.rngSeed,
                  _activeStageChunks,
                  _stageGuid,
                  _stageObjectiveGuid,
                  _o.stageChallengeRating,
                  _o.spawnPosition,
                  _o.spawnRotation,
                  _o.maxPlayerCount,
                  _o.lastUnlockedChunk,
                  _stageMutators,
                  _o.allChunkChoicesUnlocked,
                  _o.cheatAllowAllStages,
                  _o.currentTier,
                  _o.isRanked,
                  _o.isDailyChallenge,
                  _o.runDifficultyLevel,
                  _partyInformation,
                  _pendingChunkChoices,
                  _pendingVillains,
                  _activeDailyChallenges,
                  _currentDailyChallenge,
                  _usedSocketContents,
                  _usedEncounters,
                  _usedChunks,
                  _usedGameplayTags,
                  _visitedStages,
                  _seenStageChoices,
                  _selectedVisitedStageMutators,
                  _villainGuid,
                  _o.encounterCountUntilForcedRandomUnitSpawn,
                  _o.encounterCountUntilAllowRandomUnitSpawn,
                  _o.currentRandomUnitSpawnCount,
                  _o.finalVillainChallengeFightSpawnAttemptCounter,
                  _o.finalVillainChallengeFightOptionSeen,
                  _o.absoluteLayerCounter,
                  _dailyChallengeMutatorDataGuids,
                  _o.dayOfYearRunStarted,
                  _o.numEncountersCompletedThisStage);
            }
        }
        // NOTE: ^^^ AUTO-GENERATED FLATBUFFERS CODE DO NOT MODIFY ^^^
    }
}
