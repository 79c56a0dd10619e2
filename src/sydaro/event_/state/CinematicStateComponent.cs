/*
 * Runs a cinematic race state built from child cinematic effects. Activation gathers the effects
 * found under the actor, makes this component their owner, takes the longest effect duration as
 * the total length, and turns off damage on the cop and racer cars after saving their previous
 * flags. Fixed and frame updates tick only effects that have not finished, and the elapsed clock
 * is clamped to the total length. Once every effect reports finished, the saved damage flags are
 * put back and the state finishes; deactivation also restores them, but a pending flag lets the
 * restore happen at most once per activation. The target accessors turn a CinematicTarget, where
 * TARGET_DEFAULT means the stored target, into a driver, position, orientation, path or spline
 * distance.
 */
using System;
using System.Collections.Generic;
using Vectormath.Aos;
using cynovik;
using cynovik.componentsold;
using cynovik.serialization;
using sydaro.track;
using sydaro.car;
using sydaro.event_;
using sydaro.event_.state;
    namespace sydaro.event_.state {
        public class CinematicStateComponent: RaceStateComponent {
            /// <summary>
            /// Returns the static type descriptor built in the initializer of result, which is set
            /// up before any static method of the class runs.
            /// </summary>
            public static cynovik.componentsold.ComponentType Type() { return result; }
            
            public override cynovik.componentsold.ComponentType GetType() { return Type(); }
            
            public static cynovik.componentsold.Component Create() { return new CinematicStateComponent(); }
            
            /// <summary>
            /// Casts the stored integer straight to CinematicTarget without a range check, so a
            /// value outside the enum is kept and later lands in the default branch of every target
            /// accessor.
            /// </summary>
            public override void LoadData(cynovik.componentsold.ISceneLookup sceneDeserializer, cynovik.serialization.Object object_) 
            {
                
                SetTarget(((CinematicTarget)(object_.GetInt("Target"))));
            }
            
            /// <summary>
            /// Deserialize callback registered with the type; the cast throws InvalidCastException
            /// if it is handed a component of another type.
            /// </summary>
            public static void Deserialize(cynovik.componentsold.Component component, cynovik.serialization.Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer) 
            {
                sydaro.event_.state.CinematicStateComponent component_ = ((sydaro.event_.state.CinematicStateComponent)(component));
                component_.LoadData(sceneDeserializer, object_);
            }
            
            public CinematicStateComponent(): base() {
            }
            
            /// <summary>
            /// Registers the type under its name with RaceStateComponent as parent, plus the create
            /// and deserialize callbacks above.
            /// </summary>
            private static cynovik.componentsold.ComponentType result = new cynovik.componentsold.ComponentType("CinematicStateComponent", sydaro.event_.RaceStateComponent.Type(), new cynovik.componentsold.ComponentType.CreateCallback(Create), new cynovik.componentsold.ComponentType.DeserializeCallback(Deserialize));
            
            /// <summary>
            /// Racer and cop may be null and may be the same object; the damage code handles both
            /// cases, but the position, orientation, path and distance accessors dereference them
            /// without checks.
            /// </summary>
            protected sydaro.car.RaycastDriver m_Racer;
            
            protected sydaro.car.RaycastDriver m_Cop;
            
            protected sydaro.track.TrackFixedPositionComponent m_StartLinePosition;
            
            protected sydaro.track.TrackFixedPositionComponent m_FinishLinePosition;
            
            /// <summary>
            /// Used whenever an accessor is called with TARGET_DEFAULT or with no argument.
            /// </summary>
            protected CinematicTarget m_Target;
            
            protected sydaro.track.TrackComponent m_TrackComponent;
            
            /// <summary>
            /// Elapsed seconds since activation, kept within 0 to m_DurationSecs.
            /// </summary>
            protected float m_TimeSecs;
            
            /// <summary>
            /// Length of the longest child effect, recomputed on every activation.
            /// </summary>
            protected float m_DurationSecs;
            
            /// <summary>
            /// Filled on each activation with the CinematicComponents found in the actor's
            /// children; every lifecycle call is forwarded to them.
            /// </summary>
            protected System.Collections.Generic.List<sydaro.event_.state.CinematicComponent> m_ChildEffects = new System.Collections.Generic.List<sydaro.event_.state.CinematicComponent>();
            
            // true if damage was enabled on the cop car before this cinematic was activated.
            protected bool m_CopDamageEnabledPreviously;
            
            // true if damage was enabled on the racer car before this cinematic was activated.
            protected bool m_RacerDamageEnabledPreviously;
            
            // true while the saved damage flags still have to be put back on the cars.
            private bool m_DamageRestorePending;
            
            /// <summary>
            /// Clears the pending flag before restoring, so the second call in a
            /// frame-update-then-deactivate sequence does nothing and flags are not written twice.
            /// </summary>
            private void RestoreDamageEnabled() {
                if ((m_DamageRestorePending == false)) {
                    return;
                }
                m_DamageRestorePending = false;
                if (((m_Cop != null) 
                            && (m_Cop.GetHealthComponent() != null))) {
                    m_Cop.GetHealthComponent().SetDamageEnabled(m_CopDamageEnabledPreviously);
                }
                // When cop and racer are the same object only the cop flag was saved, so this
                // branch is skipped to avoid writing the unsaved racer flag over it.
                if ((((m_Cop != m_Racer) 
                            && (m_Racer != null)) 
                            && (m_Racer.GetHealthComponent() != null))) {
                    m_Racer.GetHealthComponent().SetDamageEnabled(m_RacerDamageEnabledPreviously);
                }
            }
            
            public virtual void SetTarget(CinematicTarget t) {
                m_Target = t;
            }
            
            public virtual CinematicTarget GetTarget() {
                return m_Target;
            }
            
            public virtual void SetRacer(sydaro.car.RaycastDriver driver) {
                m_Racer = driver;
            }
            
            public virtual void SetCop(sydaro.car.RaycastDriver driver) {
                m_Cop = driver;
            }
            
            public virtual void SetStartLinePosition(sydaro.track.TrackFixedPositionComponent line) {
                m_StartLinePosition = line;
            }
            
            public virtual void SetFinishLinePosition(sydaro.track.TrackFixedPositionComponent line) {
                m_FinishLinePosition = line;
            }
            
            public virtual void SetTrackComponent(sydaro.track.TrackComponent trackComponent) {
                m_TrackComponent = trackComponent;
            }
            
            public virtual sydaro.car.RaycastDriver GetRacer() {
                return m_Racer;
            }
            
            public virtual sydaro.car.RaycastDriver GetCop() {
                return m_Cop;
            }
            
            public virtual sydaro.track.TrackFixedPositionComponent GetStartLinePosition() {
                return m_StartLinePosition;
            }
            
            public virtual sydaro.track.TrackFixedPositionComponent GetFinishLinePosition() {
                return m_FinishLinePosition;
            }
            
            /// <summary>
            /// The no-argument overloads of every target accessor pass TARGET_DEFAULT, which stands
            /// for the stored target.
            /// </summary>
            public sydaro.car.RaycastDriver GetTargetDriver() {
                return GetTargetDriver(CinematicTarget.TARGET_DEFAULT);
            }
            
            /// <summary>
            /// TARGET_DEFAULT is replaced by the stored target; if that is also TARGET_DEFAULT, or
            /// is start or finish, the default branch returns null because only racer and cop are
            /// drivers.
            /// </summary>
            public sydaro.car.RaycastDriver GetTargetDriver(CinematicTarget target) {
                if ((target == CinematicTarget.TARGET_DEFAULT)) {
                    target = GetTarget();
                }
                switch (target) {
                    case CinematicTarget.TARGET_RACER:
                    {
                        return m_Racer;
                    }
                    case CinematicTarget.TARGET_COP:
                    {
                        return m_Cop;
                    }
                    default:
                    {
                        return null;
                    }
                }
            }
            
            public Vector3 GetTargetPosition() {
                return GetTargetPosition(CinematicTarget.TARGET_DEFAULT);
            }
            
            /// <summary>
            /// Returns the zero vector for unrecognized targets; racer, cop, start and finish
            /// assume the matching field is set.
            /// </summary>
            public Vector3 GetTargetPosition(CinematicTarget target) {
                if ((target == CinematicTarget.TARGET_DEFAULT)) {
                    target = GetTarget();
                }
                switch (target) {
                    case CinematicTarget.TARGET_RACER:
                    {
                        return m_Racer.GetCarPosition();
                    }
                    case CinematicTarget.TARGET_COP:
                    {
                        return m_Cop.GetCarPosition();
                    }
                    case CinematicTarget.TARGET_START:
                    {
                        sydaro.track.TrackSplinePointInfo info = m_StartLinePosition.GetSplinePointInfo();
                        return info.GetPosition();
                    }
                    case CinematicTarget.TARGET_FINISH:
                    {
                        return m_FinishLinePosition.GetSplinePointInfo().GetPosition();
                    }
                    default:
                    {
                        return new Vector3(0.0F);
                    }
                }
            }
            
            public Quat GetTargetOrientation() {
                return GetTargetOrientation(CinematicTarget.TARGET_DEFAULT);
            }
            
            public Quat GetTargetOrientation(CinematicTarget target) {
                if ((target == CinematicTarget.TARGET_DEFAULT)) {
                    target = GetTarget();
                }
                switch (target) {
                    case CinematicTarget.TARGET_START:
                    {
                        sydaro.track.TrackSplinePointInfo info = m_StartLinePosition.GetSplinePointInfo();
                        // Yaw around Y from the track tangent, using atan2(x, z) so a tangent
                        // along +Z gives 0 and one along +X gives pi/2; the quaternion only keeps
                        // the horizontal direction, ignoring grade.
                        float heading = ((float)(Math.Atan2(info.GetTangent().mX, info.GetTangent().mZ)));
                        return Quat.rotationY(heading);
                    }
                    case CinematicTarget.TARGET_FINISH:
                    {
                        sydaro.track.TrackSplinePointInfo info = m_FinishLinePosition.GetSplinePointInfo();
                        float heading = ((float)(Math.Atan2(info.GetTangent().mX, info.GetTangent().mZ)));
                        return Quat.rotationY(heading);
                    }
                    case CinematicTarget.TARGET_RACER:
                    {
                        Quat orientation = m_Racer.GetCarRotation();
                        // Premultiplies the car rotation by a half turn (pi radians) about the
                        // negative Y axis, so the result is the car's orientation turned half a
                        // turn around the vertical.
                        Quat flipYAxis = Quat.rotation(((float)(Math.PI)), new Vector3(0, (0 - 1), 0));
                        orientation = (flipYAxis * orientation);
                        return orientation;
                    }
                    case CinematicTarget.TARGET_COP:
                    {
                        Quat orientation = m_Cop.GetCarRotation();
                        Quat flipYAxis = Quat.rotation(((float)(Math.PI)), new Vector3(0, (0 - 1), 0));
                        orientation = (flipYAxis * orientation);
                        return orientation;
                    }
                    default:
                    {
                        return Quat.identity();
                    }
                }
            }
            
            public sydaro.track.PathComponent GetTargetPath() {
                return GetTargetPath(CinematicTarget.TARGET_DEFAULT);
            }
            
            /// <summary>
            /// Start and finish give the path their fixed position belongs to; racer and cop read
            /// the path from the TrackPositionComponent on the vehicle actor; anything else gives
            /// null.
            /// </summary>
            public sydaro.track.PathComponent GetTargetPath(CinematicTarget target) {
                if ((target == CinematicTarget.TARGET_DEFAULT)) {
                    target = GetTarget();
                }
                switch (target) {
                    case CinematicTarget.TARGET_START:
                    {
                        return m_StartLinePosition.GetPathComponent();
                    }
                    case CinematicTarget.TARGET_FINISH:
                    {
                        return m_FinishLinePosition.GetPathComponent();
                    }
                    case CinematicTarget.TARGET_RACER:
                    {
                        return m_Racer.GetVehicleActor().GetComponent<sydaro.track.TrackPositionComponent>(sydaro.track.TrackPositionComponent.Type()).GetPath();
                    }
                    case CinematicTarget.TARGET_COP:
                    {
                        return m_Cop.GetVehicleActor().GetComponent<sydaro.track.TrackPositionComponent>(sydaro.track.TrackPositionComponent.Type()).GetPath();
                    }
                    default:
                    {
                        return null;
                    }
                }
            }
            
            public float GetTargetSplineDistance() {
                return GetTargetSplineDistance(CinematicTarget.TARGET_DEFAULT);
            }
            
            /// <summary>
            /// Distance along the track spline for the chosen target, read the same way as the
            /// path; unrecognized targets give 0.
            /// </summary>
            public float GetTargetSplineDistance(CinematicTarget target) {
                if ((target == CinematicTarget.TARGET_DEFAULT)) {
                    target = GetTarget();
                }
                switch (target) {
                    case CinematicTarget.TARGET_START:
                    {
                        return m_StartLinePosition.GetDistance();
                    }
                    case CinematicTarget.TARGET_FINISH:
                    {
                        return m_FinishLinePosition.GetDistance();
                    }
                    case CinematicTarget.TARGET_RACER:
                    {
                        return m_Racer.GetVehicleActor().GetComponent<sydaro.track.TrackPositionComponent>(sydaro.track.TrackPositionComponent.Type()).GetSplineDistance();
                    }
                    case CinematicTarget.TARGET_COP:
                    {
                        return m_Cop.GetVehicleActor().GetComponent<sydaro.track.TrackPositionComponent>(sydaro.track.TrackPositionComponent.Type()).GetSplineDistance();
                    }
                    default:
                    {
                        return 0;
                    }
                }
            }
            
            /// <summary>
            /// Because m_TimeSecs is clamped to m_DurationSecs this never goes below 0; with no
            /// child effects both are 0 and it stays 0.
            /// </summary>
            public float GetTimeLeftSecs() {
                return (m_DurationSecs - m_TimeSecs);
            }
            
            // PORTING: Should only be used by the AnimatedCutsceneComponent.  Anything else is pretty gross.
            public AnimatedCutsceneComponent FindCutsceneComponent() {
                // Looks only on this component's own actor, not in its children.
                return GetActorUnsafe().GetComponent<AnimatedCutsceneComponent>(AnimatedCutsceneComponent.Type());
            }
            
            // This takes grades and crap into account.
            public float CalcGroundHeight(float x, float z) {
                float height = 0;
                Vector3 pos = new Vector3(x, 0, z);
                m_TrackComponent.GetHeight(pos, ref height);
                return height;
            }
            
            /// <summary>
            /// Order matters here: effects are collected and activated first, the duration is read
            /// from them afterwards, then damage is turned off.
            /// </summary>
            protected override void OnActivate() {
                base.OnActivate();
                // Cleared first so a repeated activation does not keep the previous activation's
                // entries in the list.
                m_ChildEffects.Clear();
                GetActorUnsafe().GetComponentsInChildren<CinematicComponent>(m_ChildEffects);
                for (int eff = 0; (eff < m_ChildEffects.Count); eff = (eff + 1)) {
                    CinematicComponent effect = m_ChildEffects[eff];
                    // The owner is set before the effect's own OnActivate, so it is already in
                    // place when that runs.
                    effect.SetOwner(this);
                    effect.OnActivate();
                }
                m_TimeSecs = 0;
                m_DurationSecs = 0;
                // Durations are read after every effect has activated; for effects of 2.5 and 4
                // seconds the total is 4, and with none it stays 0.
                for (int eff = 0; (eff < m_ChildEffects.Count); eff = (eff + 1)) {
                    CinematicComponent effect = m_ChildEffects[eff];
                    m_DurationSecs = Math.Max(m_DurationSecs, effect.GetDurationSecs());
                }
                // Set before saving so that any later deactivate or finish restores the flags
                // captured here.
                m_DamageRestorePending = true;
                if (((m_Cop != null) 
                            && (m_Cop.GetHealthComponent() != null))) {
                    m_CopDamageEnabledPreviously = m_Cop.GetHealthComponent().GetDamageEnabled();
                    m_Cop.GetHealthComponent().SetDamageEnabled(false);
                }
                // Same-object check mirrors RestoreDamageEnabled: a car that is both cop and racer
                // is saved and disabled once, through the cop branch.
                if ((((m_Cop != m_Racer) 
                            && (m_Racer != null)) 
                            && (m_Racer.GetHealthComponent() != null))) {
                    m_RacerDamageEnabledPreviously = m_Racer.GetHealthComponent().GetDamageEnabled();
                    m_Racer.GetHealthComponent().SetDamageEnabled(false);
                }
            }
            
            /// <summary>
            /// Forwards deactivation to every effect, finished or not, then restores damage if the
            /// finish path has not already done so.
            /// </summary>
            protected override void OnDeactivate() {
                for (int eff = 0; (eff < m_ChildEffects.Count); eff = (eff + 1)) {
                    CinematicComponent effect = m_ChildEffects[eff];
                    effect.OnDeactivate();
                }
                RestoreDamageEnabled();
            }
            
            /// <summary>
            /// Only forwards the reset; the elapsed time, duration and damage state are left as
            /// they are.
            /// </summary>
            protected override void OnReset() {
                for (int eff = 0; (eff < m_ChildEffects.Count); eff = (eff + 1)) {
                    CinematicComponent effect = m_ChildEffects[eff];
                    effect.OnReset();
                }
            }
            
            protected override void OnFixedUpdate(cynovik.Timestep timestep) {
                for (int eff = 0; (eff < m_ChildEffects.Count); eff = (eff + 1)) {
                    CinematicComponent effect = m_ChildEffects[eff];
                    // Finished effects get no more fixed updates, though the clock below still
                    // advances.
                    if ((effect.IsFinished() == false)) {
                        effect.OnFixedUpdate(timestep);
                    }
                }
                // Example: with a 4 second duration, 3.9 elapsed and a 0.25 second step, the sum
                // 4.15 is clamped to 4.
                m_TimeSecs = Math.Min((m_TimeSecs + timestep.GetSeconds()), m_DurationSecs);
            }
            
            protected override void OnFrameUpdate(cynovik.Timestep timestep) {
                // Starts true, so a cinematic with no child effects finishes on its first frame
                // update.
                bool allChildrenFinished = true;
                for (int eff = 0; (eff < m_ChildEffects.Count); eff = (eff + 1)) {
                    CinematicComponent effect = m_ChildEffects[eff];
                    if ((effect.IsFinished() == false)) {
                        effect.OnFrameUpdate(timestep);
                    }
                    // Checked after the update, so an effect that finishes during this frame
                    // counts this same frame.
                    allChildrenFinished = (allChildrenFinished && effect.IsFinished());
                }
                // The IsFinished guard keeps Finish from being called again on later frames;
                // damage is restored before finishing so the cars get their flags back as the
                // state ends.
                if ((allChildrenFinished && (IsFinished() == false))) {
                    RestoreDamageEnabled();
                    Finish();
                }
            }
        }
    }
