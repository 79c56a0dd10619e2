/*
 * Extends the animated cutscene with an exit speed and a hand-off to the camera captured at
 * activation. After base activation, OnActivate passes ExitSpeed to the animating cars. Each fixed
 * step advances the cutscene and may start a cross-fade near the end. On completion it snaps to
 * the saved camera, if still held, before calling Finish.
 */
using cynovik.componentsold;
using cynovik.serialization;

using sydaro.cameras;
using sydaro.rendering;
using sydaro.car;
using sydaro.layers;


namespace sydaro.event_.state
{
	public class AnimatedIntroComponent: AnimatedCutsceneComponent
	{
	    protected float m_ExitSpeed;

		static private ComponentType result = new ComponentType
				(  "AnimatedIntroComponent",
					 AnimatedCutsceneComponent.Type(),
				     new ComponentType.CreateCallback(Create),
				     new ComponentType.DeserializeCallback(Deserialize)
				);

		public static ComponentType Type()
		{
			return result;
		}

		public override ComponentType GetType()
		{
			return Type();
		}

		public static Component Create()
		{
			return new AnimatedIntroComponent();
		}

		public override void LoadData(ISceneLookup sceneDeserializer, Object object_)
		{
			base.LoadData(sceneDeserializer, object_);
			m_ExitSpeed = general.math.MathUtilities.KMHtoMS(object_.GetFloat("ExitSpeed"));
		}

		/// <summary>
		/// Hides the base Deserialize with new; this type's ComponentType registers this one.
		/// </summary>
		public static new void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
		{
			AnimatedIntroComponent component_ = component as AnimatedIntroComponent;

			component_.LoadData(sceneDeserializer, object_);
		}

    public AnimatedIntroComponent()
      : base()
    {
    }

    /// <summary>
    /// m_NextCamera is cleared after a snap or cross-fade, so the hand-off happens at most once.
    /// </summary>
    public override void OnFixedUpdate(cynovik.Timestep timestep)
    {
        if (HasAnimation()) UpdateCutscene(timestep);

        if (!HasAnimation() || GetCutscenePlayer().IsFinished() == true)
        {
            if (m_NextCamera != null)
            {
                GetOwner().GetScene().GetCameraControllerManager().SnapTo(m_NextCamera);
                m_NextCamera = null;
            }

            Finish();
            return;
        }

        if (m_NextCamera == null || m_NextCameraFade == false)
        {
            return;
        }

        float timeToEnd = m_CutscenePlayer.GetAnimationTimeRemaining();
        // With a fade time of 1.0 and 0.8 s left, the cross-fade runs over 0.75 s. If the in-game
        // camera is not the chase camera, no fade starts and the end-of-cutscene snap switches
        // cameras instead.
        if (timeToEnd <= m_NextCameraFadeTimeSecs)
        {
            CameraControllerManager cameraControllerManager = GetOwner().GetScene().GetCameraControllerManager();

            if (cameraControllerManager.GetInGameCameraType() != CameraType.CameraChase)
            {
                return;
            }

            cameraControllerManager.CrossFadeTo(m_NextCamera, timeToEnd - 0.05f);
            m_NextCamera = null;
        }
    }

    public override void OnActivate()
    {
		base.OnActivate();
		
		// An exit speed of 0.0001 or less leaves the animating cars' speed unchanged.
		if (0.0001f < m_ExitSpeed)
		{
	        CutscenePlayer cutscenePlayer = GetCutscenePlayer();
			cutscenePlayer.SetAnimatingCarsSpeed(m_ExitSpeed);
		}
    }
  }
}
