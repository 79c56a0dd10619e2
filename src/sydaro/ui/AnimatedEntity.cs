/*
 * Drives one layout entity through timed enter, exit and looping transitions by advancing float
 * interpolators for delay, alpha, scale and anchor offset, and writing their values onto the
 * entity each frame. The setup calls (SetTransitionFlags, SetTransitionType, SetTargetScale,
 * SetTargetPosition, SetTargetAlpha, SetInitialDelay) restart the interpolators and apply their
 * first values at once. Update then advances them by the frame's timestep, and nothing moves until
 * the initial delay timer has run out. Durations come from the main menu speed tweak, with arrow
 * fades taking half of it. SetAnimationSpeedScale stretches or shrinks each frame's timestep.
 */
using cynovik;
using cynovik.layout;

namespace sydaro.ui
{
    public class AnimatedEntity
    {
        private cynovik.layout.Entity m_Entity;
        private TransitionType m_TransitionType;
        private TransitionFlags m_TransitionFlags;
        /// <summary>
        /// Set once the transition has played through. With LOOPING set, nothing clears it again,
        /// so Update keeps returning true after the first pass even while later passes run.
        /// </summary>
        private bool m_Finished;
        /// <summary>
        /// Marks the end of one pass. A looping entity restarts only when both this and m_Finished
        /// are set, and the restart clears this flag again.
        /// </summary>
        private bool m_FinishedLoop;
        private float m_Angle;
        /// <summary>
        /// Multiplies each frame's milliseconds in Update; 1 leaves time unchanged.
        /// </summary>
        private float m_AnimationSpeedScale;

        /// <summary>
        /// Runs from 0 to 1 over the delay given to SetInitialDelay; until it finishes, Update
        /// advances nothing else.
        /// </summary>
        private InterpolatorFloat m_InitialDelayTimer;
        private InterpolatorFloat m_Alpha;
        private InterpolatorFloat m_ScaleX;
        private InterpolatorFloat m_ScaleY;
        private InterpolatorFloat m_AnchorOffsetX;
        private InterpolatorFloat m_AnchorOffsetY;
        private FloatRectangle m_Rect;

        /// <summary>
        /// Gates anchor offset updates in Update. The arrow cycle turns it off during its fades and
        /// on while the arrow moves.
        /// </summary>
        private bool m_UpdatePosition;

        /// <summary>
        /// Routes alpha to whichever kind of entity is wrapped: a sublayout fades its whole inner
        /// layout, a colored entity fades itself, and any other entity type ignores the call.
        /// </summary>
        private void SetAlphaFactor(float factor)
        {
            SubLayout subLayout = m_Entity as SubLayout;
            if (subLayout != null)
            {
                subLayout.GetLayout().SetAlphaFactor(factor);
            }
            else
            {
                AbstractColoredEntity acEntity = m_Entity as AbstractColoredEntity;
                if (acEntity != null)
                {
                    acEntity.SetAlphaFactor(factor);
                }
            }
        }

        /// <summary>
        /// Starts with no transition, full alpha, unit scale and zero offset.
        /// </summary>
        public AnimatedEntity(cynovik.layout.Entity entity, FloatRectangle rect)
        {
            this.m_Entity = entity;
            this.m_TransitionFlags = TransitionFlags.TRANSITIONFLAG_NONE;
            this.m_TransitionType = TransitionType.TRANSITIONTYPE_NONE;
            this.m_Finished = false;
            this.m_FinishedLoop = false;

            m_InitialDelayTimer = new InterpolatorFloat(0);
            m_Alpha = new InterpolatorFloat(1.0f);
            m_ScaleX = new InterpolatorFloat(1.0f);
            m_ScaleY = new InterpolatorFloat(1.0f);
            m_AnchorOffsetX = new InterpolatorFloat(0);
            m_AnchorOffsetY = new InterpolatorFloat(0);
            m_Rect = rect;

            m_UpdatePosition = true;

            m_AnimationSpeedScale = 1.0f;
        }

        /// <summary>
        /// Advances the running transition by one frame and returns whether it has finished. A
        /// non-looping entity that is already finished returns true at once without touching the
        /// entity.
        /// </summary>
        public bool Update(Timestep timestep, ScreenState screenState)
        {
            if (m_Finished && (m_TransitionFlags & TransitionFlags.LOOPING) == 0)
            {
                return true;
            }

            // With neither a type nor flags set there is nothing to animate, so the entity counts
            // as finished on its first Update.
            if (m_TransitionType == TransitionType.TRANSITIONTYPE_NONE && m_TransitionFlags == TransitionFlags.TRANSITIONFLAG_NONE)
            {
                m_Finished = true;
                return true;
            }

            // The timestep is scaled by m_AnimationSpeedScale and truncated to whole milliseconds:
            // 16 ms at a scale of 0.3 gives 4.8, stored as 4.
            Timestep scaledTimestep = new Timestep(timestep.GetMilliseconds());
            if(m_AnimationSpeedScale != 1.0f)
            {
                scaledTimestep = new Timestep((int)(timestep.GetMilliseconds() * m_AnimationSpeedScale));
            }

            // While the initial delay runs, only the delay timer advances; alpha, offset and scale
            // stay where setup left them.
            if (!m_InitialDelayTimer.IsFinished())
            {
                m_InitialDelayTimer.OnUpdate(scaledTimestep);
            }
            else
            {
                m_Alpha.OnUpdate(scaledTimestep);
                // ALPHA_ZERO pins alpha at 0 every frame, overriding whatever the alpha
                // interpolator reached.
                if ((m_TransitionFlags & TransitionFlags.ALPHA_ZERO) != 0)
                {
                    m_Alpha.SetConstantValue(0);
                }
                else if ((m_TransitionFlags & TransitionFlags.ALPHA_ARROWS) != 0)
                {
                    // Alpha animation for arrows
                    if (m_Alpha.IsFinished())
                    {
                        // Arrow cycle: fade in with position frozen, then move, then fade out.
                        // When the fade-in has reached full alpha, movement is unfrozen; if the
                        // screen is already transitioning out, the fade-out starts right away at
                        // half the usual duration instead of waiting for the move to end.
                        if (m_Alpha.GetValue() >= 1.0f)
                        {
                            m_UpdatePosition = true;

                            // Tune fading out time of arrows here
                            if (screenState == ScreenState.SCREENSTATE_TRANSITIONOUT)
                            {
                                int interpolationTime = (int)(0.5 * sydaro.debug.Tweaks.GetMainMenuAnimationSpeedScale());
                                m_Alpha.Reset(1.0f, 0, interpolationTime, m_Alpha.GetInterpolationType());
                            }
                        }
                        
                        // Once the fade-out has reached zero, the arrow snaps back to its resting
                        // offset, stops moving and counts as finished for this pass.
                        if(m_Alpha.GetValue() <= 0.0f)
                        {
                            m_Entity.SetAnchorOffset(0, 0);
                            m_UpdatePosition = false;
                            m_FinishedLoop = true;
                            m_Finished = true;
                        }
                    }
                }
                // Alpha is written every frame after the delay, including the pinned zero of
                // ALPHA_ZERO.
                SetAlphaFactor(m_Alpha.GetValue());
                
                // While position updates are off, the offset interpolators are not advanced, so a
                // frozen move resumes where it stopped.
                if (m_UpdatePosition)
                {
                    m_AnchorOffsetX.OnUpdate(scaledTimestep);
                    m_AnchorOffsetY.OnUpdate(scaledTimestep);
                    m_Entity.SetAnchorOffset(m_AnchorOffsetX.GetValue(), m_AnchorOffsetY.GetValue());

                    if ((m_TransitionFlags & TransitionFlags.ALPHA_ARROWS) != 0)
                    {
                        // When an arrow's move has ended and the screen is not transitioning out,
                        // its fade-out starts from full alpha and movement freezes. During a
                        // transition out, the branch above starts the fade-out instead.
                        if (screenState != ScreenState.SCREENSTATE_TRANSITIONOUT && m_AnchorOffsetX.IsFinished() && m_AnchorOffsetY.IsFinished())
                        {
                            // Tune fading out time of arrows here
                            int interpolationTime = (int)(0.5 * sydaro.debug.Tweaks.GetMainMenuAnimationSpeedScale());
                            m_Alpha.Reset(1.0f, 0, interpolationTime, m_Alpha.GetInterpolationType());
                            m_UpdatePosition = false;
                        }
                    } 
                }
                // Scale interpolators are advanced and written only while the SCALE flag is set.
                if ((m_TransitionFlags & TransitionFlags.SCALE) != 0)
                {
                    m_ScaleX.OnUpdate(scaledTimestep);
                    m_ScaleY.OnUpdate(scaledTimestep);
                    m_Entity.SetScaleX(m_ScaleX.GetValue());
                    m_Entity.SetScaleY(m_ScaleY.GetValue());
                }

                if (!m_Finished)
                {
                    // All five interpolators must be done before a pass can end. An arrow entity
                    // also needs its alpha faded to zero and sets only m_Finished here, since its
                    // pass end was marked above. Any other entity just needs alpha finished and
                    // ends both the transition and the pass.
                    if (m_InitialDelayTimer.IsFinished() && m_ScaleX.IsFinished() && m_ScaleY.IsFinished() &&
                        m_AnchorOffsetX.IsFinished() && m_AnchorOffsetY.IsFinished())
                    {
                        if ((m_TransitionFlags & TransitionFlags.ALPHA_ARROWS) != 0)
                        {
                            if (m_Alpha.IsFinished() && (m_Alpha.GetValue() <= 0))
                            {
                                m_Finished = true;
                            }
                        }
                        else if (m_Alpha.IsFinished())
                        {
                            m_Finished = true;
                            m_FinishedLoop = true;
                        }
                    }
                }
                else if (m_InitialDelayTimer.IsFinished() && m_ScaleX.IsFinished() && m_ScaleY.IsFinished() &&
                    m_AnchorOffsetX.IsFinished() && m_AnchorOffsetY.IsFinished() && m_Alpha.IsFinished())
                {
                    // Only a looping entity reaches this branch, since a finished non-looping one
                    // returned at the top. It ends another pass once every interpolator is done
                    // again.
                    m_FinishedLoop = true;
                }

                // A looping entity replays only outside a screen transition-out; during one it
                // stays at the end of its last pass.
                if (m_Finished && m_FinishedLoop && (m_TransitionFlags & TransitionFlags.LOOPING) != 0)
                {
                    if (screenState != ScreenState.SCREENSTATE_TRANSITIONOUT)
                    {
                        // Reset keeps m_Finished set because LOOPING is on, and puts the entity
                        // back to neutral offset, scale and alpha before the transition is rebuilt
                        // with no delay and no rotation.
                        Reset();

                        m_FinishedLoop = false;
                        // Re-applying the flags restarts the alpha animation, with linear
                        // interpolation because this overload is used.
                        SetTransitionFlags(m_TransitionFlags);
                        SetInitialDelay(0);
                        SetAngle(0);
                        // Scale reruns between the interpolators' min and max with their current
                        // interpolation type.
                        SetTargetScale(m_ScaleX.GetMin(), m_ScaleY.GetMin(),
                            m_ScaleX.GetMax(), m_ScaleY.GetMax(), m_ScaleX.GetInterpolationType());
                        
                        // Only TO_POSITION entities rerun their offset here; other types' offset
                        // interpolators are not restarted.
                        if (m_TransitionType == TransitionType.TO_POSITION)
                        {
                            SetTargetPosition(m_AnchorOffsetX.GetMin(), m_AnchorOffsetY.GetMin(),
                                m_AnchorOffsetX.GetMax(), m_AnchorOffsetY.GetMax(), m_AnchorOffsetX.GetInterpolationType());
                        }
                    }
                }
            }
            
            return m_Finished;
        }

        /// <summary>
        /// Returns the entity to zero offset, unit scale and full alpha and, unless looping, clears
        /// m_Finished. The interpolators are not rewound here; a setup call is what starts a new
        /// animation.
        /// </summary>
        public void Reset()
        {
            if ((m_TransitionFlags & TransitionFlags.LOOPING) == 0)
            {
                m_Finished = false;
            }
            m_Entity.SetAnchorOffset(0, 0);
            m_Entity.SetScaleX(1.0f);
            m_Entity.SetScaleY(1.0f);
            SetAlphaFactor(1.0f);
        }

        public cynovik.layout.Entity GetEntity()
        {
            return m_Entity;
        }

        public void SetRect(FloatRectangle rect)
        {
            m_Rect = rect;
        }

        public void SetTransitionFlags(TransitionFlags transitionFlags)
        {
            SetTransitionFlags(transitionFlags, InterpolationType.INTERP_Linear);
        }

        /// <summary>
        /// Flags choose the alpha behavior. The checks run in the order ALPHA_ZERO, ALPHA_ONE,
        /// ALPHA_FADEIN, ALPHA_FADEOUT, ALPHA_ARROWS, so when several are set only the first found
        /// applies.
        /// </summary>
        public void SetTransitionFlags(TransitionFlags transitionFlags, InterpolationType type)
        {
            m_TransitionFlags = transitionFlags;
            
            // Alpha is first set to a constant 1, so flags with no alpha bit leave the entity
            // fully opaque.
            m_Alpha.SetConstantValue(1.0f);
            if ((m_TransitionFlags & TransitionFlags.ALPHA_ZERO) != 0)
            {
                m_Alpha.SetConstantValue(0.0f);
            }
            else if ((m_TransitionFlags & TransitionFlags.ALPHA_ONE) != 0)
            {
                m_Alpha.SetConstantValue(1.0f);
            }
            else if ((m_TransitionFlags & TransitionFlags.ALPHA_FADEIN) != 0)
            {
                // Fades in and out take the full speed tweak as their duration.
                int interpolationTime = sydaro.debug.Tweaks.GetMainMenuAnimationSpeedScale();
                m_Alpha.Reset(0.0f, 1.0f, interpolationTime, type);
            }
            else if ((m_TransitionFlags & TransitionFlags.ALPHA_FADEOUT) != 0)
            {
                int interpolationTime = sydaro.debug.Tweaks.GetMainMenuAnimationSpeedScale();
                m_Alpha.Reset(1.0f, 0.0f, interpolationTime, type);
            }
            else if ((m_TransitionFlags & TransitionFlags.ALPHA_ARROWS) != 0)
            {
                // Happens when first selecting the asset
                int interpolationTime = (int)(0.5 * sydaro.debug.Tweaks.GetMainMenuAnimationSpeedScale());
                // Arrows fade in over half the usual duration with movement frozen; Update
                // unfreezes it once alpha reaches 1.
                m_Alpha.Reset(0.0f, 1.0f, interpolationTime, type);
                m_UpdatePosition = false;
            }

            // The starting alpha is applied now, so a fade-in shows the entity transparent before
            // its first Update.
            SetAlphaFactor(m_Alpha.GetValue());
        }

        /// <summary>
        /// Sets the offset slide for the type: FROM_ types run from one unit off on that side (-1
        /// for left or top, 1 for right or bottom) to 0, TO_ types run from 0 out to that side, and
        /// the other axis is held at 0. Types not listed, such as TO_POSITION, leave the offset
        /// interpolators for SetTargetPosition. With no entity only the type is stored.
        /// </summary>
        public void SetTransitionType(TransitionType transitionType)
        {
            m_TransitionType = transitionType;
            if (m_Entity != null)
            {
                int interpolationTime = sydaro.debug.Tweaks.GetMainMenuAnimationSpeedScale();
                if (transitionType == TransitionType.TRANSITIONTYPE_NONE)
                {
                    m_AnchorOffsetX.SetConstantValue(0);
                    m_AnchorOffsetY.SetConstantValue(0);
                }
                else if(transitionType == TransitionType.FROM_LEFT)
                {
                    m_AnchorOffsetX.Reset(-1.0f, 0, interpolationTime, InterpolationType.INTERP_Smooth);
                    m_AnchorOffsetY.SetConstantValue(0);
                }
                else if(transitionType == TransitionType.FROM_RIGHT)
                {
                    m_AnchorOffsetX.Reset(1.0f, 0, interpolationTime, InterpolationType.INTERP_Smooth);
                    m_AnchorOffsetY.SetConstantValue(0);
                }
                else if(transitionType == TransitionType.FROM_BOTTOM)
                {
                    m_AnchorOffsetX.SetConstantValue(0);
                    m_AnchorOffsetY.Reset(1.0f, 0, interpolationTime, InterpolationType.INTERP_Smooth);
                }
                else if(transitionType == TransitionType.FROM_TOP)
                {
                    m_AnchorOffsetX.SetConstantValue(0);
                    m_AnchorOffsetY.Reset(-1.0f, 0, interpolationTime, InterpolationType.INTERP_Smooth);
                }
                else if (transitionType == TransitionType.TO_LEFT)
                {
                    m_AnchorOffsetX.Reset(0, -1.0f, interpolationTime, InterpolationType.INTERP_Smooth);
                    m_AnchorOffsetY.SetConstantValue(0);
                }
                else if (transitionType == TransitionType.TO_RIGHT)
                {
                    m_AnchorOffsetX.Reset(0, 1.0f, interpolationTime, InterpolationType.INTERP_Smooth);
                    m_AnchorOffsetY.SetConstantValue(0);
                }
                else if (transitionType == TransitionType.TO_BOTTOM)
                {
                    m_AnchorOffsetX.SetConstantValue(0);
                    m_AnchorOffsetY.Reset(0, 1.0f, interpolationTime, InterpolationType.INTERP_Smooth);
                }
                else if (transitionType == TransitionType.TO_TOP)
                {
                    m_AnchorOffsetX.SetConstantValue(0);
                    m_AnchorOffsetY.Reset(0, -1.0f, interpolationTime, InterpolationType.INTERP_Smooth);
                }

                // The starting offset is applied at once, so the entity is already off to the side
                // before its first Update.
                m_Entity.SetAnchorOffset(m_AnchorOffsetX.GetValue(), m_AnchorOffsetY.GetValue());
            }
        }

        public void SetInitialDelay(float initialDelay)
        {
            // The delay timer runs over initialDelay times the speed tweak, truncated to int: if
            // the tweak returned 400, a delay of 0.25 would give 100. A delay of 0 gives a
            // zero-length timer.
            int interpolationTime = (int)(initialDelay * sydaro.debug.Tweaks.GetMainMenuAnimationSpeedScale());
            m_InitialDelayTimer.Reset(0, 1, interpolationTime, InterpolationType.INTERP_Linear);
        }

        public void SetTargetScale(float initScaleX, float initScaleY, float targetScaleX, float targetScaleY)
        {
            SetTargetScale(initScaleX, initScaleY, targetScaleX, targetScaleY, InterpolationType.INTERP_Linear);
        }

        /// <summary>
        /// Both axes share one duration and interpolation type, and the starting scale is written
        /// at once; Update only advances them while the SCALE flag is set.
        /// </summary>
        public void SetTargetScale(float initScaleX, float initScaleY, float targetScaleX, float targetScaleY, InterpolationType type)
        {
            int interpolationTime = sydaro.debug.Tweaks.GetMainMenuAnimationSpeedScale();
            m_ScaleX.Reset(initScaleX, targetScaleX, interpolationTime, type);
            m_ScaleY.Reset(initScaleY, targetScaleY, interpolationTime, type);
            m_Entity.SetScaleX(m_ScaleX.GetValue());
            m_Entity.SetScaleY(m_ScaleY.GetValue());
        }

        public void SetTargetPosition(float initOffsetX, float initOffsetY, float targetOffsetX, float targetOffsetY)
        {
            SetTargetPosition(initOffsetX, initOffsetY, targetOffsetX, targetOffsetY, InterpolationType.INTERP_Linear);
        }

        /// <summary>
        /// Offsets restart from the given start values toward the targets. Update moves them only
        /// while position updates are enabled, which arrow entities switch off during their fades.
        /// </summary>
        public void SetTargetPosition(float initOffsetX, float initOffsetY, float targetOffsetX, float targetOffsetY, InterpolationType type)
        {
            int interpolationTime = sydaro.debug.Tweaks.GetMainMenuAnimationSpeedScale();
            m_AnchorOffsetX.Reset(initOffsetX, targetOffsetX, interpolationTime, type);
            m_AnchorOffsetY.Reset(initOffsetY, targetOffsetY, interpolationTime, type);
            m_Entity.SetAnchorOffset(m_AnchorOffsetX.GetValue(), m_AnchorOffsetY.GetValue());
        }

        public void SetTargetAlpha(float initAlpha, float targetAlpha)
        {
            SetTargetAlpha(initAlpha, targetAlpha, InterpolationType.INTERP_Linear);
        }

        /// <summary>
        /// Restarts alpha between the given values. A later SetTransitionFlags call replaces this,
        /// since that method always resets alpha.
        /// </summary>
        public void SetTargetAlpha(float initAlpha, float targetAlpha, InterpolationType type)
        {
            int interpolationTime = sydaro.debug.Tweaks.GetMainMenuAnimationSpeedScale();
            m_Alpha.Reset(initAlpha, targetAlpha, interpolationTime, type);
            SetAlphaFactor(m_Alpha.GetValue());
        }

        /// <summary>
        /// Rotation is applied and remembered only when an entity is wrapped.
        /// </summary>
        public void SetAngle(float angle)
        {
            if (m_Entity != null)
            {
                m_Angle = angle;
                m_Entity.SetRotation(angle);
            }
        }

        public bool IsFinished()
        {
            return m_Finished;
        }

        /// <summary>
        /// Takes effect from the next Update: 2 plays transitions at double speed, 0.5 at half.
        /// </summary>
        public void SetAnimationSpeedScale(float animationSpeedScale)
        {
            m_AnimationSpeedScale = animationSpeedScale;
        }
    }
}
