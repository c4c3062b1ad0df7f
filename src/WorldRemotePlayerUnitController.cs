using UnityEngine;
using LansaLix.Ares;
using FixedPointy;
using System;
using LansaLix.Ares.SharedSOs;
using LansaLix.Ares.Navigation;
using LansaLix.ReplaySystem;
using UnityTime = LansaLix.ReplaySystem.UnityTime;


namespace LansaLix
{
    public sealed class WorldRemotePlayerUnitController : WorldPlayerUnitController, IDataViewerUnitRemotePlayer
    {
        // isMoving has sort of two meanings: isMoving for visuals on the unit, and isMoving for actually
        //  moving along the movement path.  If we are caught up to the current path and hit the end of the path,
        //  the movement stops but then isMoving gets set to true again when the next path arrives.  isMoving is used
        //  on client-side to determine when to stop.
        private bool isMoving = false;
        
        private float noncombatRunningSpeed = 9; // Tile Size / second
        private float combatRunningSpeed = 9; // Tile Size / second

        private int simFrameSet = -1;
        private bool readyToReceiveFrames;
        private bool remotePlayerInitialized;
        private int frameCur; // the current frame the remote player is at.  the hermite spline interpolates between frameCur and frameCur+1
        private float pctToNextFrame;
        private const int numFrameSegsBufferIdeal = 3;

        private float moveToExpectedSpeed = 0.1f;
        private float moveToExpectedTeleportDist = 6f;
        private float moveToExpectedReachedDestDist = 0.1f;

        public sealed class FrameMovement : IGenericPoolObjectMaxExpectedSize, IGenericPoolObjectErrorWhenOverMaxExpected
        {
            public int frame;
            
            public bool hasReal;
            public Vector2 posReal;
            public Fix rotReal;
            public bool isMovingReal;

            public bool hasPredicted;
            public Vector2 posPred;
            public Fix rotPred;
            public bool isMovingPred;

            public float pctPredTowardsReal; // only used when hasPredicted
            
            public static FrameMovement CreateReal(int setFrame, FixVec2 setPosReal, Fix setRotReal, bool setIsMovingReal)
            {
                // Pooled instances are reused, so every field read later must be set here or by
                // Clear. CreateReal leaves the pred fields as Clear left them.
                FrameMovement result = GenericPools.Get<FrameMovement>();
                result.frame = setFrame;
                result.hasReal = true;
                result.posReal = setPosReal.ToFloat2();
                result.rotReal = setRotReal;
                result.isMovingReal = setIsMovingReal;
                result.hasPredicted = false;
                return result;
            }

            public static FrameMovement CreatePredicted(int setFrame, Vector2 setPosPred, Fix setRotPred, bool setIsMovingPred)
            {
                FrameMovement result = GenericPools.Get<FrameMovement>();
                result.frame = setFrame;
                result.hasReal = false;
                result.hasPredicted = true;
                result.pctPredTowardsReal = 0f;
                result.posPred = setPosPred;
                result.rotPred = setRotPred;
                result.isMovingPred = setIsMovingPred;
                return result;
            }

            private void Clear()
            {
                frame = 0;
                hasReal = false;
                posReal = new Vector2();
                rotReal = new Fix();
                isMovingReal = false;
                hasPredicted = false;
                posPred = new Vector2();
                rotPred = new Fix();
                isMovingPred = false;
                pctPredTowardsReal = 0f;
            }

            /// <summary>
            /// Release clears the fields and then returns the object to the pool. The caller must
            /// not touch it afterward, because the pool may hand it out again.
            /// </summary>
            public void Release()
            {
                Clear();
                GenericPools.Release(this);
            }

            public int GetGenericPoolMaxExpectedSize()
            {
                return 1500;
            }

            public void SetReal(FixVec2 setPosReal, Fix setRotReal, bool setIsMovingReal)
            {
                hasReal = true;
                posReal = setPosReal.ToFloat2();
                rotReal = setRotReal;
                isMovingReal = setIsMovingReal;
                // The blend restarts from the predicted position, so attaching real data does not
                // make the unit jump.
                pctPredTowardsReal = 0f;
            }

            /// <summary>
            /// A frame counts as real once it has no prediction, or once the blend from the
            /// prediction toward the real position has reached 1.
            /// </summary>
            public bool IsAtReal()
            {
                return !hasPredicted || (hasReal && pctPredTowardsReal >= 1f);
            }

            public Vector2 GetPos()
            {
                if (IsAtReal())
                {
                    Log.Assert(LogGroups.Gameplay, hasReal);
                    return posReal;
                }
                else
                {
                    Log.Assert(LogGroups.Gameplay, hasPredicted);
                    if (hasReal)
                    {
                        // interp between posPred and posReal
                        return posPred + (posReal - posPred) * pctPredTowardsReal; 
                    }
                    else
                    {
                        return posPred;
                    }
                }
            }

            public Fix GetRotation()
            {
                // Rotation switches to the real value as soon as server data arrives, without
                // easing, while position is blended.
                return !hasReal ? rotPred : rotReal;
            }

            public bool IsMoving()
            {
                return !IsAtReal() ? isMovingPred : isMovingReal;
            }
        };

        private readonly ResizeableCircularBuffer<FrameMovement> frames = new ResizeableCircularBuffer<FrameMovement>(8);
        private bool hasCheckFramesValidityError = false;
        
        private LansaLix.Ares.WorldClient.IReadonly worldClientRo;

        private bool cutsceneMode = false;

        public override string DebugNetworkType { get => "REMOTE"; }

        public override bool CutsceneMode
        {
            get => cutsceneMode;
            set
            {
                // Switching cutscene mode discards buffered movement, so playback does not resume
                // from positions it held before the switch.
                if (cutsceneMode != value)
                {
                    cutsceneMode = value;
                    ResetMovement();
                }
            }
        }

        public override void DeinitializeController()
        {
            ResetMovement();
            base.DeinitializeController();
        }

        #region IDataViewerUnitRemotePlayer

        public void InitDataViewerUnitRemotePlayer(GlobalGameData globalGameData, LansaLix.Ares.WorldClient.IReadonly setWorldClientRo)
        {
            ClientOnlyPropertiesData clientOnlyPropertiesData = globalGameData.GetClientOnlyPropertiesData();

            noncombatRunningSpeed = globalGameData.GetPlayerNonCombatSpeed();
            combatRunningSpeed = globalGameData.GetPlayerCombatSpeed();
            moveToExpectedSpeed = clientOnlyPropertiesData.MoveToExpectedSpeed;
            moveToExpectedTeleportDist = clientOnlyPropertiesData.MoveToExpectedTeleportDist;
            moveToExpectedReachedDestDist = clientOnlyPropertiesData.MoveToExpectedReachedDestDist;
            worldClientRo = setWorldClientRo;
        }

        public override void SetEntityWorldPosition(FixVec2 setWorldPosition, bool allowInterpolation = false)
        {
            if (CutsceneMode)
            {
                return;
            }

            // An explicit position set always snaps, ignoring allowInterpolation, and restarts
            // buffering from new frames.
            base.SetEntityWorldPosition(setWorldPosition, false);
            ResetMovement();
        }

        public override void SetUnitWorldPositionWithMoveAnimation(FixVec2 setWorldPosition)
        {
            // do nothing for remote players.  The move-with-animation
            // flow happens on the simulation only for remote players.
        }

        public override void SetEntityRotation(Fix rotation, bool allowInterpolation = false)
        {
            // do nothing.  The animation gets the rotation every frame through
            //  an update in this class from the sim client.
        }

        public override void SetEntityScale(FixVec3 scale)
        {
            if (CutsceneMode)
            {
                return;
            }

            base.SetEntityScale(scale);
        }

        public int GetSimFrameSet()
        {
            return simFrameSet;
        }

        public void SetSimFrameSet(int simFrameSet)
        {
            this.simFrameSet = simFrameSet;
        }

        public bool IsMoving()
        {
            return isMoving;
        }

        private void SetIsMovingInternal(bool isMoving)
        {
            this.isMoving = isMoving;
            if (!unitContent.IsNullOrDestroyed())
            {
                unitContent.SetUnitMovementAnimationSpeed(isMoving ? 1.0f : 0.0f);
            }
        }

        public void AddMovementFrame(int frame, FixVec2 worldPos, Fix worldRot, bool isMoving)
        {
            // Frames are ignored until MoveRemotePlayerAlongPath has first run, or after a
            // suspension, so the buffer only starts from when it is being consumed.
            if (!readyToReceiveFrames)
            {
                return;
            }

            // Updates for an inactive object are not buffered. Clearing the buffer avoids playing
            // stale frames when the object becomes active again.
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                ResetMovement();
                return;
            }

            // The buffer keeps one entry per frame with no gaps. A frame is appended only when it
            // is exactly one past the back; otherwise it fills in real data on an existing
            // predicted entry.
            if (frames.IsEmpty)
            {
                frames.PushBack(FrameMovement.CreateReal(frame, worldPos, worldRot, isMoving));
            }
            else if (frame > (frames.PeekBack().frame + 1))
            {
                Log.Warning(LogGroups.Gameplay, $"Remote player movement receiving skipped frames {EntityHandle} {frame} {frames.PeekBack().frame}");
                return;
                // the server sometimes misses frames it would have wanted to send to the client,
                // for example at the start of a combat it stops sending simulation state to the client
                // for a number of frames when first breaking combat engagement.  This is a temporary
                // workaround that just ignores those frames.
            }
            else if(frame == (frames.PeekBack().frame + 1))
            {
                frames.PushBack(FrameMovement.CreateReal(frame, worldPos, worldRot, isMoving));
            }
            else if(frame < frames.PeekFront().frame)
            {
                // It's ok to drop these frames.  The head of the frames{} queue has already moved past and left behind this frame. 
                // It must have some predicted movement happening and it assumed on the client that that predicted path
                // was equal to the frame the server was running, so we do not need this older real frame data at all.

                Log.Assert(LogGroups.Gameplay, frames.PeekFront().hasPredicted);
                Log.Assert(LogGroups.Gameplay, !frames.PeekFront().hasReal);
            }
            else
            {
                // A frame at or below the back that is still in the buffer can only have been
                // created by prediction, so the server data is attached to it and the eased blend
                // toward it starts at 0.
                FrameMovement frameItem = FindFrame(frame, expectToFind: true);
                if (frameItem != null)
                {
                    // assumption is that the client accurately guessed a predicted frame for every frame the server sends.
                    // Eventually this won't be true when dealing with collisions and stuff.
                    Log.Assert(LogGroups.Gameplay, !frameItem.hasReal);
                    Log.Assert(LogGroups.Gameplay, frameItem.hasPredicted);
                    frameItem.SetReal(worldPos, worldRot, isMoving);
                }
            }
        }

        // could optimize this further with the knowledge that frames queue is always
        // contiguous run of frames since we do not allow them to be out-of-order
        private int FindFrameIndex(int frame, bool expectToFind = false)
        {
            if (!frames.IsEmpty)
            {
                // Frames are kept contiguous and in ascending order, so the index is just the
                // offset from the front frame. Example: front frame 100, looking for 103 gives
                // index 3.
                int index = frame - frames.PeekFront().frame;
                if (index >= 0 && index < frames.Count)
                {
                    Log.Assert(LogGroups.Gameplay, frames[index].frame == frame);
                    return index;
                }
            }

            // should always find the frame unless this is an attempt to find a predicted
            // frame which needs to be created
            Log.Assert(LogGroups.Gameplay, !expectToFind);
            return -1;
        }

        // could optimize this further with the knowledge that frames queue is always
        // contiguous run of frames since we do not allow them to be out-of-order
        private FrameMovement FindFrame(int frame, bool expectToFind = false)
        {
            int index = FindFrameIndex(frame, expectToFind);
            return index < 0 ? null : frames[index];
        }

        public void LateUpdate()
        {
            // First, the predicted real interp: predicted frames that are beyond a real frame
            //  will slowly interp towards the real path

            MovePredictionsTowardsRealPath(UnityTime.Time.deltaTime);

            // Next, move the remote player along the frame path at a speed
            //  that is maintains or pushes should be faster or slower than the frame rate.
            // The goal is to maintain a buffer of path frames that has some
            //  minimum of frames but not too many frames, and not let it underflow

            MoveRemotePlayerAlongPath(UnityTime.Time.deltaTime, worldClientRo);

            // Set world rotation on transform
            RotateTowardsWorldState(UnityTime.Time.deltaTime);
        }

        /// <summary>
        /// Frames are walked oldest to newest, so one frame that snaps forces every later predicted
        /// frame to snap as well.
        /// </summary>
        private void MovePredictionsTowardsRealPath(float dt)
        {
            bool forceFinishPred = false;
            for (int i = 0; i < frames.Count; i++)
            {
                FrameMovement frame = frames[i];
                if (!frame.IsAtReal() && frame.hasReal)
                {
                    if (forceFinishPred)
                    {
                        frame.pctPredTowardsReal = 1f;
                    }
                    else
                    {
                        Vector2 diff = frame.posReal - frame.posPred;
                        float diffMag = diff.magnitude;
                        // A zero difference would cause a divide by zero in the percentage below,
                        // so the frame is marked finished straight away.
                        if (diffMag <= 0f)
                        {
                            frame.pctPredTowardsReal = 1f;
                            continue;
                        }
                        float distTowardsReal = diffMag * frame.pctPredTowardsReal;
                        float distTowardsRealInFrame = moveToExpectedSpeed * dt;
                        // The step is measured in distance (moveToExpectedSpeed units per second)
                        // rather than as a fraction, so a large mismatch takes proportionally
                        // longer to correct. Example: a diff of 2, pct 0.25, speed 0.1 and dt 0.1
                        // gives (0.5+0.01)/2 = 0.255.
                        frame.pctPredTowardsReal = (distTowardsReal + distTowardsRealInFrame) / diffMag;

                        Vector2 predicted = frame.GetPos();
                        float distFromReal = (frame.posReal - predicted).magnitude;
                        // If the eased position is still more than the teleport distance from the
                        // server position, this frame snaps to the real position. Every later
                        // predicted frame with real data is also snapped, because those frames
                        // were extrapolated from this one.
                        if (distFromReal > moveToExpectedTeleportDist)
                        {
                            frame.pctPredTowardsReal = 1f;
                            forceFinishPred = true;
                        }
                    }
                }
            }
        }

        private void ResetMovement()
        {
            remotePlayerInitialized = false;
            ClearFrames();
            frameCur = -1;
            pctToNextFrame = 0f;
        }

        private void MoveRemotePlayerAlongPath(float dt, LansaLix.Ares.WorldClient.IReadonly worldClientRo)
        {
            // A unit that is absent from the combat DB, or that is suspended, is frozen. Its
            // buffer is cleared, and it stops accepting frames until the check above runs again.
            if (worldClientRo != null &&
                EntityHandle.IsValid &&
                (!worldClientRo.GetWorldStateRo().GetUnitCombatDBRo().GetHasEntity(EntityHandle) ||
                worldClientRo.GetWorldStateRo().GetUnitCombatDBRo().GetIsUnitSuspended(EntityHandle)))
            {
                if (readyToReceiveFrames)
                {
                    ResetMovement();
                    readyToReceiveFrames = false;
                    SetIsMovingInternal(false);
                }

                return;
            }

            // Playback waits until 5 frames are buffered so that interpolation starts with some
            // lookahead. Any extra frames beyond 5 are dropped from the front so that the start
            // lands near the newest data.
            if (!remotePlayerInitialized)
            {
                // Frames are accepted from this point on, even before playback starts, which is
                // how the buffer fills up to 5.
                readyToReceiveFrames = true;

                const int initialFrameSegs = 5;
                if (frames.Count < initialFrameSegs || worldClientRo == null)
                {
                    SetIsMovingInternal(false);
                    return;
                }

                // it makes the interpolation smoother if we start off with some frames already already
                //  in the buffer.
                while (frames.Count > initialFrameSegs)
                {
                    frames.PopFront().Release();
                }

                remotePlayerInitialized = true;
                frameCur = frames.PeekFront().frame;

                // Start off with 0.  
                // * If an artificial dt was added to sent that dt time from the start of the mvmt,
                //      the remote player might appear to skip someplace at the start.
                // * If an artificial dt was not added, it still has to send some data over the wire
                //      to let us know it is sending stuff, so it is sort of smarter to wait to see real data
                //      immediately instead of putting an extra dt on there.
                pctToNextFrame = 0;
            }

            // Remove seen frames to clean up memory

            PruneFrames();

            // Positive means more whole segments are buffered ahead of frameCur than the ideal 3;
            // negative means fewer. Example: simFrameSet 20, frameCur 14 gives 20-14-1-3 = 2, so
            // playback speeds up.
            int numFrameSegsBufferDiff = simFrameSet - frameCur - 1 - numFrameSegsBufferIdeal;
            float newDt = ModifyMovementDt(dt, numFrameSegsBufferDiff, out bool resetMovement);
            if (resetMovement)
            {
                // Buffer underflow/overflow: catastrophy case- Server failure with prediction lookahead stuff
                //  The requirement of no-teleport means the remote player can't teleport forward when
                //  the buffer overflows, so remote player may look frozen unless this happens.
                //  This catastrophy case shouldn't happen in testing, so this is mainly to avoid client stability issues
                //  and I'm not handling it with any graceful animation or anything.
                ResetMovement();
                return;
            }

            // Progress the local remote player along the path at whatever speed we determined

            int segIndex = FindFrameIndex(frameCur, expectToFind: true);
            // frameCur can fall out of the buffer, for example after pruning or a clear. In that
            // case movement restarts from initialization instead of indexing out of range.
            if (segIndex < 0)
            {
                ResetMovement();
                return;
            }
            float remainingDt = newDt;

            // Determine our path from frame to frame+1 to next segment
            
            while (true)
            {
                // Once playback reaches the newest buffered frame, a predicted frame is appended,
                // so frames[segIndex + 1] below always exists. This branch dereferences
                // worldClientRo, which can only be null here if frames arrived before
                // initialization finished with a client set.
                if ((segIndex + 1) >= frames.Count)
                {
                    // just eat into the predictive buffer if we run out of buffer
                    AddPredictedFrame(
                        worldClientRo.GetWorldStateRo().GetWorldBoardDBRo(),
                        worldClientRo.GetWorldStateRo().GetUnitCombatDBRo(),
                        worldClientRo.GetNavigationRo()
                        );
                    Log.Assert(LogGroups.Gameplay, frames.PeekBack().frame == (frameCur + 1));
                }

                // Each segment between two consecutive frames takes 0.05 seconds of playback time,
                // whatever the sim update rate is; pctToNextFrame is the fraction of that time
                // already consumed.
                float segFixedDt = 0.05f;

                // This is the time left in the current segment. Example: at pctToNextFrame 0.4 it
                // is 0.05*0.6 = 0.03 seconds. The clamp keeps it non-negative.
                float frameDtWithFixedPct = UnityEngine.Mathf.Clamp(
                    segFixedDt * (1.0f- pctToNextFrame),
                    0.0f, // just assert on segFixedDt being 0 would better to avoid infinite loop in Update
                    segFixedDt);

                if (remainingDt < frameDtWithFixedPct)
                {
                    // This converts the leftover dt back into a fraction of the segment. Example:
                    // 0.03 left and remainingDt 0.01 gives pct = 1 - 0.02/0.05 = 0.6.
                    pctToNextFrame = 1.0f - ((frameDtWithFixedPct - remainingDt) / segFixedDt);
                    break;
                }
                else
                {
                    remainingDt -= frameDtWithFixedPct;

                    ++segIndex;
                    ++frameCur;
                    pctToNextFrame = 0;
                }
            }

            // Set the position and rotation from the frame movement

            FrameMovement curFrame = frames[segIndex];
            FrameMovement nextFrame = frames[segIndex + 1];
            Log.Assert(LogGroups.Gameplay, curFrame.frame == frameCur);
            Vector2 frameA = curFrame.GetPos(); // Position in frame A the member represents.
            Vector2 frameB = nextFrame.GetPos();
            Vector2 frameLerp = frameA + (frameB-frameA)*pctToNextFrame;

            if (!CutsceneMode)
            {
                transform.position = new Vector3(frameLerp.x, transform.position.y, frameLerp.y);
            }

            rotationWorldState = curFrame.GetRotation();

            // The unit animates as moving if its frame says so, or if the next frame is farther
            // than the reached-destination distance. This keeps the run animation going between
            // frames that are flagged as not moving.
            bool movingBetweenFrames = (frameB - frameA).magnitude > moveToExpectedReachedDestDist;
            SetIsMovingInternal(curFrame.IsMoving() || movingBetweenFrames);
        }

        private float ModifyMovementDt(float dt, int numFrameSegsBufferDiff, out bool resetMovement)
        {
            float newDt = dt;
            resetMovement = false;

            if (numFrameSegsBufferDiff > 0)
            {
                // buffer overflowing, start going faster to catch up

                const int threshTeleport = 20;
                // More than 20 segments ahead cannot be caught up at a 1.2x cap, so the caller
                // resets movement and restarts from the buffer.
                if (numFrameSegsBufferDiff > threshTeleport)
                {
                    resetMovement = true;
                }
                else
                {
                    // Catch up oldest frame has a chance to be ready a bit faster.
                    //  Numbers are just determined from general understanding
                    //  of what is good and admittedly there's some play-testing
                    //  intuition that went into it and cut-and-trying numbers.
                    //
                    //  Think of a ruler in which we want the dt speedup to start
                    //  when there's 2 full buffers, so when 2 full sim buffers
                    //  are ready (7 frames) we start a speedup because we know
                    //  we are buffering at least 2 full updates.

                    float targetFrameSegDiffsAheadOfIdeal = numFrameSegsBufferDiff + (1.0f - pctToNextFrame);

                    float threshFrameBufferDiffIsBad = 2.1f;

                    // The speedup grows linearly with how far ahead of the ideal the buffer is,
                    // reaching 1.2x at 2.1 segments. Lerp clamps its fraction, and the Min keeps
                    // the cap at 1.2x. Example: a diff of 1 at pct 0.5 gives 1.5/2.1 ≈ 0.71, so
                    // the speed is about 1.14x.
                    float dtMod = UnityEngine.Mathf.Lerp(1.0f, 1.20f, targetFrameSegDiffsAheadOfIdeal / threshFrameBufferDiffIsBad);
                    newDt = dt * dtMod;
                    newDt = Math.Min(newDt, (dt * 1.2f));
                }
            }
            else if (numFrameSegsBufferDiff < 0)
            {
                // buffer underflowing, first try moving the packets through at vsync rate so it doesn't underflow

                // buffer underflow, first slow down to see if we can catch up a bit
                const int threshTeleport = 20;
                // More than 20 segments behind the ideal means the predictions have run far past
                // the server. The caller drops everything and waits for fresh frames.
                if (-numFrameSegsBufferDiff > threshTeleport)
                {
                    resetMovement = true;
                }
                else
                {
                    float targetFrameSegDiffsBehindIdeal = -numFrameSegsBufferDiff + pctToNextFrame;
                    float threshFrameBufferDiffIsBad = 2.1f;

                    // The mirror of the speedup: playback slows toward 0.8x as the buffer runs
                    // short, so predicted frames are consumed more slowly. Example: a diff of -1
                    // at pct 0.5 gives 1.5/2.1 ≈ 0.71, so the speed is about 0.86x.
                    float dtMod = UnityEngine.Mathf.Lerp(1.0f, 0.8f, targetFrameSegDiffsBehindIdeal / threshFrameBufferDiffIsBad);
                    newDt = dt * dtMod;
                    newDt = Math.Max(newDt, (dt * 0.8f));
                }
            }

            return newDt;
        }

        private void AddPredictedFrame(LansaLix.Ares.WorldBoardDB.IReadonly worldBoardDB, LansaLix.Ares.UnitCombatDB.IReadonly unitCombatDbRo, LansaLix.Ares.WorldStateNavigation.IReadonly navigation)
        {
            Log.Assert(LogGroups.Gameplay, !frames.IsEmpty);

            FrameMovement frameMovementLast = frames.PeekBack();
            // A stopped unit is predicted to stay where it is, facing the same way.
            if (!frameMovementLast.IsMoving())
            {
                FrameMovement frameStill = FrameMovement.CreatePredicted(frameMovementLast.frame + 1, frameMovementLast.GetPos(), frameMovementLast.GetRotation(), false);
                frames.PushBack(frameStill);
                return;
            }

            // If we have 2 (or more) frames, start by doing a prediction along the same axis of the last 2 frames
            //  and if we have 0 or 1 frames, predict along the axis of the rotation

            Vector2 predFwdDirNormalized;
            // With two or more frames, the direction comes from the last step. If those two
            // positions are equal, normalized returns zero, and the prediction then stays in
            // place.
            if (frames.Count >= 2)
            {
                predFwdDirNormalized = (frames[frames.Count-1].GetPos() - frames[frames.Count-2].GetPos()).normalized;
            }
            else
            {
                // Rotation 0 maps to +y, using sin for x and cos for y, which matches how the
                // facing direction is read elsewhere in this class.
                predFwdDirNormalized = new Vector2(UnityEngine.Mathf.Sin(rotationWorldState.ToFloat()), UnityEngine.Mathf.Cos(rotationWorldState.ToFloat()));
            }

            Fix combatPlayerMoveSpeed = this.noncombatRunningSpeed.ToFix();
            if (unitCombatDbRo.GetCombatZoneEntityHandle(EntityHandle).IsValid)
            {
                combatPlayerMoveSpeed = this.combatRunningSpeed.ToFix();
            }
            
            // The distance travelled in one sim update is speed times the update interval. The
            // move is then clipped by TestMoveEntityPosition against navigation and the board, so
            // predictions do not pass through blocked areas.
            Fix predMvmtLenPerFrame = combatPlayerMoveSpeed / SimUpdateRate.UpdateRateFixed;

            FixVec2 predFwdDirNormalizedFp = predFwdDirNormalized.ToFixVec2();
            FixVec2 predCurPos = frames[frames.Count-1].GetPos().ToFixVec2();

            FixVec2 predDest = predCurPos + (predFwdDirNormalizedFp * predMvmtLenPerFrame);
            WorldEngineHelper.TestMoveEntityPosition(EntityHandle,
                predCurPos, predDest,
                SimUpdateRate.UpdateRateFixed,
                navigation, worldBoardDB,
                out FixVec2 predNewPos, null);

            // The predicted frame takes the last rotation; only the position is extrapolated.
            FrameMovement frameNew = FrameMovement.CreatePredicted(
                frameMovementLast.frame + 1, 
                predNewPos.ToVector2(),
                frameMovementLast.GetRotation(),
                true);
            frames.PushBack(frameNew);
        }

        private void ClearFrames()
        {
            while (frames.Count > 0)
            {
                frames.PopFront().Release();
            }
        }

        private void PruneFrames() 
        {
            if (frames.IsEmpty)
            {
                return;
            }

            // If frameCur is before the front frame, including the -1 after a reset, there is
            // nothing that has already been played to remove.
            if (frameCur < frames.PeekFront().frame)
            {
                return;
            }

            // Leave some extra history for rendering in case the World Explorer DB viewer expects some history
            int extraHistory = 2;

            // Prune
            int index = FindFrameIndex(frameCur);
            int curIndex = index >= 0 ? index : frames.Count; // if we can't find it, the entire queue is older
            // Two frames before frameCur are kept as history. If frameCur is not found, the whole
            // queue is treated as older, and all but two frames are removed.
            int numToPop = curIndex - extraHistory;
            for (int i = 0; i < numToPop; ++i)
            {
                frames.PopFront().Release();
            }
        }

        [System.Diagnostics.Conditional("LANSALIX_DEVELOPMENT")]
        private void CheckFramesValidity()
        {
            if (hasCheckFramesValidityError)
            {
                return;
            }

            if (frames.IsEmpty)
            {
                return;
            }

            int frameStart = frames[0].frame;
            for (int i = 1; i < frames.Count; i++)
            {
                if ((frameStart + i) != frames[i].frame)
                {
                    Log.Error(LogGroups.Gameplay, $"Remote player movement: Frame buffer has non-sequential frames.  Expected: {frameStart + i}, Actual: frames[{i}].frame {frames[i].frame}");
                    hasCheckFramesValidityError = true;
                }
            }
        }

        #endregion
    }
}
