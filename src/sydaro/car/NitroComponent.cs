/*
 * Shows and animates a car's nitro effect. It drives mesh emitters found at load time and an
 * optional overlay model shown in camera space. EnableNitro and DisableNitro only set the
 * requested state, and EnableNitro also starts the ACTIVATE animation. Triggers reported to
 * OnAnimTrigger then move each animation player through ACTIVATE, ACTIVE and DEACTIVATE.
 * Visibility is separate: each Update forces every emitter and the overlay to m_EffectEnabled,
 * which EnableEffect sets and which is cleared when deactivation ends or the actor is disabled.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using general.components;
using cynovik.componentsold;
using cynovik.serialization;
using Serialization = cynovik.serialization;
using sydaro.cameras;
using sydaro.rendering;
using cynovik.app;

namespace sydaro.car
{

public class NitroComponent : UpdateComponent, AnimPlayer3D.TriggerListener
{
    private static ComponentType result
    =
        new ComponentType("NitroComponent", UpdateComponent.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));
        
    
    /// <summary>
    /// True while nitro is requested; the trigger handler reads it to decide whether each animation
    /// carries on or winds down.
    /// </summary>
    private bool m_RequestedState;

    // Holds which emitters to play the nitro FX with.
    private List<AnimatedMeshComponent> m_NitroEmitters;
    private CameraSpaceEffect m_CameraSpaceEffect;

    private bool m_EffectEnabled;

    public NitroComponent()
    {
        m_RequestedState = false;
        m_NitroEmitters  = new List<AnimatedMeshComponent>();
        m_EffectEnabled  = false;
    }

    public static new ComponentType Type()
    {
        return result;
    }

    public override ComponentType GetType()
    {
        return Type();
    }

    public static Component Create()
    {
        Component result = new NitroComponent();
        return result;
    }

    public static void Deserialize(Component component, Serialization.Object object_, SceneDeserializer sceneDeserializer)
    {
        component.LoadData(sceneDeserializer, object_);
    }

    public override void LoadData(ISceneLookup lookup, Serialization.Object object_)
    {
        // Sements of the body that emit the nitro particle fx.
        Serialization.Array bodySegments = object_.GetArray("NitroMeshArray");
        // Each NitroMeshArray entry names an AnimatedMeshComponent by path. This component becomes
        // that emitter's trigger listener, and the emitter starts hidden or shown according to
        // m_EffectEnabled, which is false on a new instance.
        for (int i = 0; i < bodySegments.Size(); ++i)
        {
            Serialization.Object bodySegment = bodySegments.GetObject(i);
            string meshPath                  = bodySegment.GetString("path");

            AnimatedMeshComponent emitter = lookup.FindComponent(meshPath, AnimatedMeshComponent.Type()) as AnimatedMeshComponent;
            m_NitroEmitters.Add(emitter);

            // Also update the anim players to call the reverse action in their triggers.
            emitter.GetAnimPlayer().SetTriggerListener(this);

            // Initially hide the effect.
            emitter.GetActorUnsafe().SetEnabled(m_EffectEnabled);
            emitter.GetMesh().SetRenderingEnable(m_EffectEnabled);
        }
    }

    public void CreateCameraSpaceEffect()
    {
        Model bonnetBumper = new Model();
        bonnetBumper.Load("/published/models/cars/fx_nitro_bonnet_bumper.m3g");

        bonnetBumper.GetAnimPlayer3D().SetTriggerListener(this);

        m_CameraSpaceEffect = new CameraSpaceEffect(bonnetBumper);
        if (m_CameraSpaceEffect != null)
        {
            m_CameraSpaceEffect.GetModel().GetGroup().SetRenderingEnable(m_EffectEnabled);
        }
    }

    public override void Update(cynovik.Timestep timestep)
    {
        base.Update(timestep);
        if (m_CameraSpaceEffect != null)
        {
            // The overlay is added to the race world and the camera controller only once, the
            // first time it is visible without a parent; after that it has a parent, so this check
            // fails.
            if ((m_CameraSpaceEffect.GetModel().GetGroup().IsRenderingEnabled()) && (m_CameraSpaceEffect.GetModel().GetGroup().GetParent() == null))
            {
                Application.GetApplication().GetRaceLayer().GetM3GWorld().AddChild(m_CameraSpaceEffect.GetModel().GetGroup());

                Application.GetApplication().GetRaceLayer().GetNFSScene().GetCameraControllerManager().AddCameraSpaceEffect(m_CameraSpaceEffect);
            }

            // The overlay's animation is advanced here in milliseconds, while emitter animations
            // are not advanced by this method.
            m_CameraSpaceEffect.GetModel().GetAnimPlayer3D().UpdateAnim(timestep.GetMilliseconds());
        }

        // Runs every frame, so any visibility set directly is replaced by m_EffectEnabled on the
        // next update.
        ShowEffect(m_EffectEnabled);
    }

    public virtual void EnableNitro()
    {
        m_RequestedState = true;

        for (int i = 0; i < m_NitroEmitters.Count; ++i)
        {
            AnimatedMeshComponent emitter = m_NitroEmitters[i];
            emitter.GetAnimPlayer().SetAnim("ACTIVATE", AnimPlayer3D.ANIMFLAG_NONE);
        }

        if (m_CameraSpaceEffect != null)
        {
            m_CameraSpaceEffect.GetModel().GetAnimPlayer3D().SetAnim("ACTIVATE", AnimPlayer3D.ANIMFLAG_NONE);
        }
    }

    public virtual void DisableNitro()
    {
        // Animations keep playing until the next EndActivate or EndLoop trigger switches them to
        // DEACTIVATE.
        m_RequestedState = false;
    }

    public virtual void EnableEffect(bool enable)
    {
        m_EffectEnabled = enable;
    }

    public void ShowEffect(bool show)
    {
        for (int i = 0; i < m_NitroEmitters.Count; ++i)
        {
            m_NitroEmitters[i].GetMesh().SetRenderingEnable(show);
            m_NitroEmitters[i].GetActorUnsafe().SetEnabled(show);
        }

        if (m_CameraSpaceEffect != null)
        {
            m_CameraSpaceEffect.GetModel().GetGroup().SetRenderingEnable(show);
            m_CameraSpaceEffect.SetEnabled(show);
        }
    }

    public override void OnActorDisabled()
    {
        EnableEffect(false);
    }

    public override void OnActorEnabled()
    {
    }

    // AnimPlayer3D.TriggerListener.
    public void OnAnimTrigger(string triggerId, AnimPlayer3D source)
    {
        // Each player reports its own triggers, so the emitters and the overlay each go through
        // the same cycle on their own. A finished ACTIVATE moves to ACTIVE, or straight to
        // DEACTIVATE if nitro is no longer requested. A loop end only changes the animation when
        // nitro is off. A finished DEACTIVATE either hides the effect or restarts ACTIVATE if
        // nitro was requested again.
        if (triggerId == "EndActivate")
        {
            if(m_RequestedState == true)
            {
                source.SetAnim("ACTIVE", AnimPlayer3D.ANIMFLAG_NONE);
            }
            else
            {
                source.SetAnim("DEACTIVATE", AnimPlayer3D.ANIMFLAG_NONE);
            }
        }
        else if (triggerId == "EndLoop")
        {
            if (m_RequestedState == false)
            {
                source.SetAnim("DEACTIVATE", AnimPlayer3D.ANIMFLAG_NONE);
            }
        }
        else if (triggerId == "EndDeactivate")
        {
            if (m_RequestedState == false)
            {
                // Hides every part of the effect on the next Update's ShowEffect call, not just
                // the player that sent the trigger.
                EnableEffect(false);
            }
            else
            {
                source.SetAnim("ACTIVATE", AnimPlayer3D.ANIMFLAG_NONE);
            }
        }
    }

// UpdateComponent overrides
    public override int GetDeserializePriority()
    {
        return 5;
    }

    public AnimatedMeshComponent GetEmitter(uint index)
    {
        // Any index beyond the list returns null.
        if (index < m_NitroEmitters.Count)
        {
            return m_NitroEmitters[(int)index];
        }

        return null;
    }
}
}
