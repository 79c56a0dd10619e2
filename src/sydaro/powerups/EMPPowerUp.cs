/*
 * Runs an EMP power-up that, on activation, locks on to the opponent from GetClosestOpponent over
 * a number of timed steps. During the lock-on, a three-quad overlay moves from above the driver
 * toward the target. Each active update decides whether the target is escaping and advances the
 * step timer. At the final step it reports success or failure to both drivers and plays voice
 * lines. On success, a separate effect model plays ACTIVATE and then loops ACTIVE through
 * animation triggers. While inactive it follows the target until its loop time ends and DEACTIVATE
 * hides it. PrepareUpdate and ApplyUpdate exchange the lock-on step, its timer and the effect
 * timer.
 */
using System;
using cynovik;
using cynovik.app;
using cynovik.componentsold.transforms;
using microedition.m3g;
using sydaro.car;
using sydaro.debug;
using sydaro.layers;
using sydaro.multiplayer;
using Vectormath.Aos;

namespace sydaro.powerups
{
  public class EMPPowerUp : PowerUp, AnimPlayer3D.TriggerListener
  {
    public EMPPowerUp(): base(PowerUpID.EMP)
    {
      m_LockOnRange    = Tweaks.GetEMPLockOnRange();
      m_EmpAddedToScene = false;

      // Load EMP model
      m_Target         = null;
      m_EmpMesh        = new Model();
      m_EmpMesh.Load("/published/models/cars/fx_emp.m3g");
      // The effect model starts hidden and reports its animation triggers to OnAnimTrigger.
      m_EmpMesh.GetGroup().SetRenderingEnable(false);
      m_EmpMesh.GetAnimPlayer3D().SetTriggerListener(this);
      
      // Load Lock on mesh
      Model.SetTextureRoots("/published/textures/", "/published/uncompressed/");

      // The overlay uses alpha blending with no depth test, no depth write and no culling, so it
      // draws over scene geometry and from either side.
      CompositingMode compositing_mode = new CompositingMode();
      compositing_mode.SetBlending(CompositingMode.ALPHA);
      compositing_mode.SetDepthOffset(0.0f, 0.0f);
      compositing_mode.SetDepthWriteEnable(false);
      compositing_mode.SetDepthTestEnable(false);

      PolygonMode polygon_mode = new PolygonMode();
      polygon_mode.SetCulling(PolygonMode.CULL_NONE); 

      Appearance lockon_appearance = new Appearance();
      lockon_appearance.SetLayer(50);
      lockon_appearance.SetTexture(0, new Texture2D(Model.LoadImage2D("fx/texture_hud_emp_frame.m3g")));
      lockon_appearance.SetCompositingMode(compositing_mode);
      lockon_appearance.SetPolygonMode(polygon_mode);
      
      const float sw = 1.0f;
      const float sh = 1.0f;
      const float su = 0.02f;
      const float sv = 0.04f;
      // There are twelve UV pairs for three quads of four corners each. The first two quads map
      // the whole frame texture. The third quad samples the same point (su, sv) at every corner,
      // and vertex colours tint it.
      float[] texcoords =
      {
        0.0f, 0.0f,
        sw,   0.0f,
        0.0f, sh,
        sw,   sh,

        0.0f, 0.0f,
        sw,   0.0f,
        0.0f, sh,
        sw,   sh,

        su,  sv,
        su,  sv,
        su,  sv,
        su,  sv,
      };
      
      // Each quad uses two triangles, 0,1,2 and 1,2,3, and the same pattern repeats with offsets
      // of 4 and 8. For example, the third quad uses 8,9,10 and 9,10,11.
      int[] indices = new int[18];
      indices[0] = 0; indices[1] = 1; indices[2] = 2; indices[3] = 1; indices[4] = 2; indices[5] = 3;

      for (int i = 0; i < 6; ++i)
      {
        indices[i + 6] = indices[i] + 4;
        indices[i + 12] = indices[i] + 8;
      }

      // All three arrays hold 12 vertices. Texcoords have 2 components and positions have 3, both
      // 4 bytes wide. Colours have 4 one-byte components.
      VertexArray texcoordsArray = new VertexArray(12, 2, 4);
      VertexArray verticesArray = new VertexArray(12, 3, 4);
      VertexArray coloursArray = new VertexArray(12, 4, 1);

      texcoordsArray.Set(0, 12, texcoords);
      // The positions are filled in later by UpdateLockOnMeshVertices on each active update.
      verticesArray.Set(0, 12, m_LockOnVertices);

      // BinaryWriter writes each uint colour as 4 little-endian bytes, giving the 12 × 4 byte
      // layout that the colour array takes.
      byte[] colour_buffer = new byte[m_LockOnColours.Length *4];
      System.IO.BinaryWriter colour_stream = new System.IO.BinaryWriter(new System.IO.MemoryStream(colour_buffer));
      for (int i = 0; i < m_LockOnColours.Length; ++i)
        colour_stream.Write(m_LockOnColours[i]);

      coloursArray.Set(0, 12, colour_buffer);

      IndexBuffer indexBuffer = new IndexBuffer(IndexBuffer.TRIANGLES, indices.Length / 3, indices);
      VertexBuffer vertexBuffer = new VertexBuffer();
      vertexBuffer.SetPositions(verticesArray, 1.0f, null);
      vertexBuffer.SetTexCoords(0, texcoordsArray, 1.0f, null);
      vertexBuffer.SetColors(coloursArray);
      vertexBuffer.SetDefaultColor(-1); // white

      // The overlay stays hidden until OnActivate finds a target.
      m_EmpLockOnMesh = new Mesh(vertexBuffer, indexBuffer, lockon_appearance);
      m_EmpLockOnMesh.SetRenderingEnable(false);
    }

    /*AnimPlayer3D.TriggerListener methods*/
    public void OnAnimTrigger(string triggerId, AnimPlayer3D source)
    {
      // EndActivate switches to the looping ACTIVE animation, and EndDeactivate hides the effect
      // model, which ends the visible hit effect.
      if (triggerId == "EndActivate")
      {
        source.SetAnim("ACTIVE", AnimPlayer3D.ANIMFLAG_LOOP);
      }
      else if (triggerId == "EndDeactivate")
      {
        m_EmpMesh.GetGroup().SetRenderingEnable(false);
      }
    }

    /*PowerUp methods*/
    public override void PlayChargedVO()
    {
      PlayVO("charged", sydaro.car.CarSoundComponent.VOPriority.Chatter);
    }

    public override void PlayActivatedVO()
    {
      PlayVO("activated", sydaro.car.CarSoundComponent.VOPriority.Notification);
    }

    public void SetLockOnRange(float lockOnRange)
    {
      m_LockOnRange = lockOnRange;
    }

    public override void OnTargetEliminated(Driver target)
    {
      // This reacts only when the eliminated driver is the current target. The cancel goes to
      // m_Parent when one is set, and otherwise to this power-up.
      if (m_Target == target)
      {
        if (m_Parent != null)
        {
          m_Parent.Cancel(); // this is often our parent since we're double active
        }
        else
        {
          Cancel();
        }
      }
    }

    public bool HasTarget()
    {
      return m_Target != null;
    }

    // This method exists because EMP has another driver that this driver will hit
    public Driver GetTarget()
    {
      return m_Target;
    }

    public override void PrepareUpdate( PowerupUpdate powerupUpdate )
    {
      base.PrepareUpdate( powerupUpdate ); 

      // The effect timer and lock-on progress are sent so that the other side can follow the
      // lock-on and the hit effect.
      powerupUpdate.extraState.emp_effectTimer = m_EmpMeshLoopTimer;
      powerupUpdate.extraState.emp_lockOnCount = (int)m_LockOnStep;
      powerupUpdate.extraState.emp_lockOnTimer = m_LockOnStepTimer;
    }

    public override void ApplyUpdate( PowerupUpdate powerupUpdate )
    {
      m_EmpMeshLoopTimer = powerupUpdate.extraState.emp_effectTimer;

      // Lock-on progress is taken from the update only while the local step is below
      // m_LockOnStepCount. Once the local lock-on has reached its final step, the update no longer
      // overwrites it.
      if ( m_LockOnStep < m_LockOnStepCount )
      {
        m_LockOnStep = (uint)powerupUpdate.extraState.emp_lockOnCount;
        m_LockOnStepTimer = powerupUpdate.extraState.emp_lockOnTimer;
      }

      base.ApplyUpdate( powerupUpdate );
    }

    private void UpdateLockOnMeshVertices(Timestep timestep)
    {
      RaceLayer race_layer = Application.GetApplication().GetRaceLayer();
      Matrix4 camera = race_layer.GetNFSScene().GetCameraControllerManager().GetTransformComponent().GetWorldTransform();
      // The camera's rotation turns each locally built quad to face the camera.
      Matrix3 m3_camera_rotation = camera.getUpper3x3();

      float width = 0.5f * Tweaks.GetEMPLockOnWorldSpaceWidth();
      // The height keeps a 131:240 ratio, the same as LOCK_ON_TEXTURE_HEIGHT to
      // LOCK_ON_TEXTURE_WIDTH. For example, a world width of 2 gives a half-width of 1 and a
      // half-height of ≈ 0.546.
      float height = width * 131.0f / 240.0f;
      // Corners 0–3 (the moving frame) and 4–7 (the frame on the opponent) share one local
      // rectangle. They are ordered top-left, top-right, bottom-left, bottom-right to match the
      // 0,1,2 / 1,2,3 indices.
      corners[0] = new Vector3(-width, height, 0.0f);
      corners[4] = new Vector3(-width, height, 0.0f);
      corners[1] = new Vector3( width, height, 0.0f);
      corners[5] = new Vector3( width, height, 0.0f);
      corners[2] = new Vector3(-width,-height, 0.0f);
      corners[6] = new Vector3(-width,-height, 0.0f);
      corners[3] = new Vector3( width,-height, 0.0f);
      corners[7] = new Vector3( width,-height, 0.0f);

      // The fill quad, corners 8–11, is scaled by the fill-rect tweak, and its height is reduced
      // by a further factor of 0.9.
      width *= Tweaks.GetEMPLockOnFillRectScale();
      height *= Tweaks.GetEMPLockOnFillRectScale() * 0.9f;

      corners[8] = new Vector3(-width, height, 0.0f);
      corners[9] = new Vector3( width, height, 0.0f);
      corners[10] = new Vector3(-width,-height, 0.0f);
      corners[11] = new Vector3( width,-height, 0.0f);

      Matrix4 player_transform = GetOpponentTransform(GetDriver());
      // The moving frame starts above the driver, raised by the start Y offset tweak.
      Vector3 frame_rect_start_pos = player_transform.getTranslation() + new Vector3(0, Tweaks.GetEMPLockOnWorldSpaceStartYOffset(), 0);
      Vector3 opponent_pos = GetOpponentTransform(m_Target).getTranslation();

      // Calculate positions for each individual rect
      float completion = (float)m_LockOnStepTimer / m_LockOnStepDuration;

      float frame_rect_start_interp_time = Tweaks.GetEMPLockOnFrameRectStartInterpTime();

      Vector3 dir_to_opponent = Vector3.normalize(opponent_pos - frame_rect_start_pos);
      float distance_to_opponent = Vector3.length(opponent_pos - frame_rect_start_pos);

      // The frame travels only a tweak fraction of the way to the opponent. For example, a
      // fraction of 0.5 and a distance of 40 give a path 20 long, which is split into
      // m_LockOnStepCount steps.
      Vector3 completion_point = frame_rect_start_pos + dir_to_opponent * Tweaks.GetEMPLockOnFrameRectTotalMovement() * distance_to_opponent;
      float length_to_complete_point = Vector3.length(completion_point - frame_rect_start_pos);

      // Step n places the frame at n/count of that path. With a count of 4 and a path of 20, step
      // 2 sits 10 from the start.
      Vector3 frame_rect_pos = frame_rect_start_pos + dir_to_opponent * ((float)m_LockOnStep * length_to_complete_point / (float)m_LockOnStepCount);
      // The fill quad slides from the frame toward the opponent as the current step's completion
      // goes from 0 to 1.
      Vector3 fill_rect_pos = Vector3.lerp(completion, frame_rect_pos, opponent_pos);

      // After the start-interp fraction of a step, the frame also eases toward the next step's
      // position. For example, with a fraction of 0.6 and a completion of 0.8, it is halfway
      // there: (0.8 - 0.6) / 0.4 = 0.5.
      if (completion > frame_rect_start_interp_time)
      {
        Vector3 next_frame_rect_pos =  frame_rect_start_pos + dir_to_opponent * (((float)m_LockOnStep + 1) * length_to_complete_point / (float)m_LockOnStepCount);

        float frame_rect_move_completion = (completion - frame_rect_start_interp_time) / (1.0f - frame_rect_start_interp_time);
        frame_rect_pos = Vector3.lerp(frame_rect_move_completion, frame_rect_pos, next_frame_rect_pos);
      }

      // Each quad's scale is 1 plus its distance from the start point times that quad's own tweak
      // factor.
      float frame_distance_scale = 1.0f + Vector3.length(frame_rect_pos - frame_rect_start_pos) * Tweaks.GetEMPLockOnDistanceScaleFrame();
      float opponent_distance_scale = 1.0f + Vector3.length(opponent_pos - frame_rect_start_pos) * Tweaks.GetEMPLockOnDistanceScaleOpponent();
      float fill_distance_scale = 1.0f + Vector3.length(fill_rect_pos - frame_rect_start_pos) * Tweaks.GetEMPLockOnDistanceScaleFill();

      // Each local corner is rotated by the camera, scaled, moved to its quad's position, and then
      // flattened into the x, y, z position array.
      for (int i = 0; i < 4; ++i)
      {
        corners[i] = m3_camera_rotation * corners[i] * frame_distance_scale + frame_rect_pos;
        corners[i + 4] = m3_camera_rotation * corners[i + 4] * opponent_distance_scale + opponent_pos;
        corners[i + 8] = m3_camera_rotation * corners[i + 8] * fill_distance_scale + fill_rect_pos;

        for (int j = 0; j < 3; ++j)
        {
          m_LockOnVertices[i * 3 + j] = corners[i][j];
          m_LockOnVertices[(i + 4) * 3 + j] = corners[i + 4][j];
          m_LockOnVertices[(i + 8) * 3 + j] = corners[i + 8][j];
        }
      }

      float[] scaleBias = null;
      // The new positions are written into the existing vertex array, and the positions are marked
      // invalid so the renderer picks them up.
      m_EmpLockOnMesh.GetVertexBuffer().GetPositions(ref scaleBias).Set(0, 12, m_LockOnVertices);
      m_EmpLockOnMesh.GetVertexBuffer().InvalidateVertexData(VertexBuffer.InvalidVertexData.POSITIONS);

      // The overlay is added to the world only on first use. Later calls just update it.
      if (m_EmpLockOnMesh.GetParent() == null)
      {
        race_layer.GetM3GWorld().AddChild(m_EmpLockOnMesh);
      }
    }

    private void UpdateLockOnMeshColours()
    {
      // The overlay is red while the target is escaping and green otherwise, using the layout's
      // colours.
      Color colour = m_IsTargetEscaping ? cynovik.layout.LayoutData.GetInstance().GetColorByID("UI_RED") : 
                                          cynovik.layout.LayoutData.GetInstance().GetColorByID("UI_GREEN");

      // The two frame quads use alpha 255, and the fill quad, corners 8–11, uses alpha 128.
      for (int i = 0; i < 8; ++i)
      {
        m_LockOnColours[i] = new Color((byte)255, colour.GetRed(), colour.GetGreen(), colour.GetBlue()).GetABGR();
      }

      for (int i = 8; i < 12; ++i)
      {
        m_LockOnColours[i] = new Color((byte)128, colour.GetRed(), colour.GetGreen(), colour.GetBlue()).GetABGR();
      }

      VertexArray vertexArray = m_EmpLockOnMesh.GetVertexBuffer().GetColors();

      byte[] colour_buffer = new byte[m_LockOnColours.Length *4];
      System.IO.BinaryWriter colour_stream = new System.IO.BinaryWriter(new System.IO.MemoryStream(colour_buffer));
      for (int i = 0; i < m_LockOnColours.Length; ++i)
        colour_stream.Write(m_LockOnColours[i]);

      vertexArray.Set(0, 12, colour_buffer);
      m_EmpLockOnMesh.GetVertexBuffer().InvalidateVertexData(VertexBuffer.InvalidVertexData.COLORS);
    }

    protected override bool OnUpdateActive(Timestep timestep)
    {
      // A null target, left by OnActivate when no opponent was found, makes the first active
      // update report failure.
      if (m_Target != null)
      {
        // Check if the player will continue to close on the driver
        m_IsTargetEscaping = true;

        // The target counts as escaping unless two conditions hold. First, the gap between the two
        // drivers' GetOpponentDistance values must be positive and below m_LockOnRange. Second,
        // the target must lie inside the forward cone.
        float distance = System.Math.Abs(GetOpponentDistance(m_Target) - GetOpponentDistance(GetDriver()));
        if (distance > 0.0f && distance < m_LockOnRange)
        {
          // Check if we're close enough - this also prevents the driver from being hit if it's too far outside the lock on
          Vector3 car_forward = m_XformDriver.GetWorldTransform().getUpper3x3() * new Vector3(0.0f, 0.0f, -1.0f);
          Vector3 car_to_target = Vector3.normalize(m_XformTarget.GetWorldPosition() - m_XformDriver.GetWorldPosition());

          // car_forward is the driver's -Z axis. For an unscaled transform, its dot product with
          // the unit direction to the target is the cosine of the angle between them, which is
          // compared with the FOV tweak.
          if (Vector3.dot(car_forward, car_to_target) > Tweaks.GetEMPLockOnFOV())
          {
            m_IsTargetEscaping = false;
          }
        }

        // The timer counts whole milliseconds, and leftover time carries into the next step. For
        // example, a duration of 250 and a timer of 260 leave 10. A timer exactly equal to the
        // duration does not advance the step.
        m_LockOnStepTimer += (uint)timestep.GetMilliseconds();

        if (m_LockOnStepTimer > m_LockOnStepDuration)
        {
          m_LockOnStepTimer -= m_LockOnStepDuration;
          ++m_LockOnStep;

          // The outcome is decided only at the final step, using the escape state computed in this
          // same update.
          if (m_LockOnStep == m_LockOnStepCount)
          {
            if (m_IsTargetEscaping)
            {
              GetDriver().OnPowerUpFailure(GetType());
              m_Target.OnEvadedPowerUp(GetType());
              PlayVO("failed", CarSoundComponent.VOPriority.Chatter);
            }
            else
            {
              GetDriver().OnPowerUpSuccessful(GetType());
              GetDriver().GetSounds().StartEMPHitSound();
              PlayVO("succeeded", CarSoundComponent.VOPriority.Critical);
              m_Target.OnHitByPowerUp(GetType());

              // The hit effect starts here. OnUpdateInactive then scales it onto the target and
              // advances its animation.
              m_EmpMesh.GetAnimPlayer3D().SetAnim("ACTIVATE", AnimPlayer3D.ANIMFLAG_NONE);
              m_EmpMesh.GetGroup().SetRenderingEnable(true);
              m_EmpMeshLoopTimer = 0.0f;
            }

            return true;
          }
        }

        // Colours are updated before vertices, and both run only while the lock-on continues.
        UpdateLockOnMeshColours();
        UpdateLockOnMeshVertices(timestep);
        return false;
      }
      else
      {
        // Fail
        GetDriver().OnPowerUpFailure(GetType());
        PlayVO("failed", CarSoundComponent.VOPriority.Chatter);
        return true;
      }
    }

    protected override void OnUpdateInactive(Timestep timestep)
    {
      // This runs only while the hit effect is visible. The loop timer counts seconds spent in
      // ACTIVE, and once it passes the loop-duration tweak, DEACTIVATE starts and the hit sound
      // stops.
      if (m_EmpMesh.GetGroup().IsRenderingEnabled())
      {
        if (m_EmpMesh.GetAnimPlayer3D().GetAnimID() == "ACTIVE")
        {
          m_EmpMeshLoopTimer += timestep.GetSeconds();

          if (m_EmpMeshLoopTimer > Tweaks.GetEMPTargetMeshLoopDuration())
          {
            m_EmpMesh.GetAnimPlayer3D().SetAnim("DEACTIVATE", AnimPlayer3D.ANIMFLAG_LOOP);
            GetDriver().GetSounds().StopEMPHitSound();
          }
        }

        float scale = 1.0f;
        // For the player, the effect grows with the distance to the target: scale = 1 + distance ×
        // tweak.
        if (GetDriver().IsPlayer())
        {
          float distance = Vector3.length(GetOpponentTransform(GetDriver()).getTranslation() - GetOpponentTransform(m_Target).getTranslation());
          scale += distance * Tweaks.GetEMPTargetMeshDistanceScale();
        }

        Matrix4 transform = m_XformTarget.GetWorldTransform();
        // This rebuilds the target's transform from its rotation, a uniform scale and its
        // translation.
        Matrix4 scaled_transform = new Matrix4(transform.getUpper3x3(), new Vector3(0.0f, 0.0f, 0.0f));
        scaled_transform = Matrix4.appendScale(scaled_transform, new Vector3(scale, scale, scale));
        scaled_transform.setTranslation(m_XformTarget.GetWorldTransform().getTranslation());
        m_EmpMesh.GetGroup().SetTransformTo(scaled_transform);
        // UpdateAnim takes milliseconds, while the loop timer above counts seconds.
        m_EmpMesh.GetAnimPlayer3D().UpdateAnim(timestep.GetMilliseconds());
      }
    }

    protected override void OnActivate()
    {
      RaycastDriver our_driver = GetDriver();
      // The lock-on sound starts whether or not a target is found.
      our_driver.GetSounds().StartEMPLockOnSound();

      // Lock-on state is reset and the overlay shown only when a target is found.
      m_Target = GetClosestOpponent(false);
      if (m_Target != null)
      {
        m_Target.OnBecameTargetForPowerUp(GetType());
        m_XformDriver = our_driver.GetVehicleActor().GetTransformComponent();
        m_XformTarget = m_Target.GetVehicleActor().GetTransformComponent();

        // The effect model is added to the world once and kept there. After that, only its
        // rendering enable is toggled.
        if (!m_EmpAddedToScene)
        {
          RaceLayer race_layer = Application.GetApplication().GetRaceLayer();
          race_layer.GetM3GWorld().AddChild(m_EmpMesh.GetGroup());
          m_EmpAddedToScene = true;
        }
        
        m_IsTargetEscaping       = false;
        m_LockOnStep             = 0;
        m_LockOnStepTimer        = 0;
        m_LockOnStepCount        = Tweaks.GetEMPLockOnStepCount();
        // Integer division sets each step's length. For example, a total of 1000 ms over 3 steps
        // gives 333 ms per step.
        m_LockOnStepDuration     = Tweaks.GetEMPLockOnDuration() / m_LockOnStepCount;
        m_EmpLockOnMesh.SetRenderingEnable(true);
      }
    }

    protected override void OnDeactivate()
    {
      m_EmpLockOnMesh.SetRenderingEnable(false);
    }

    public override void Cancel()
    {
      base.Cancel();
      // Cancelling also hides the hit effect immediately, without waiting for the DEACTIVATE
      // trigger.
      m_EmpMesh.GetGroup().SetRenderingEnable(false);
    }

    private void PlayVO(string vo, sydaro.car.CarSoundComponent.VOPriority priority)
    {
      // Voice lines are looked up under the emp/ prefix, for example emp/failed.
      GetDriver().GetSounds().PlayVOCareer("emp/" + vo, priority);
    }
  
  /// <summary>
  /// This is the driver chosen at activation. Null means the lock-on has no target.
  /// </summary>
  private Driver                    m_Target;
  private TransformComponent        m_XformDriver;
  private TransformComponent        m_XformTarget;
  private Model                     m_EmpMesh;
  private float                     m_EmpMeshLoopTimer;
  private Mesh                      m_EmpLockOnMesh;
  /// <summary>
  /// The array holds 12 vertices × 3 floats: the moving frame is vertices 0–3, the opponent frame
  /// 4–7 and the fill quad 8–11.
  /// </summary>
  private float[]                   m_LockOnVertices = new float[12 * 3];
  private uint[]                    m_LockOnColours = new uint[12];

  /// <summary>
  /// This scratch array is refilled with the 12 corners on each vertex update.
  /// </summary>
  private Vector3[]                 corners = new Vector3[12];
  private float                     m_LockOnRange;
  /// <summary>
  /// These fields hold lock-on progress: the current step, the step total, the time within the step
  /// and the step length. Both times are in milliseconds.
  /// </summary>
  private uint                      m_LockOnStep;
  private uint                      m_LockOnStepCount;
  private uint                      m_LockOnStepTimer;
  private uint                      m_LockOnStepDuration;
  /// <summary>
  /// This is recomputed on each active update. It decides both the outcome at the final step and
  /// the overlay colour.
  /// </summary>
  private bool                      m_IsTargetEscaping;
  private bool                      m_EmpAddedToScene;

  private const uint LOCK_ON_VERTEX_COUNT = 12;

  // Bodge to use nice non-power-of-two textures that would be too hard to UV on a nice power-of-two texture!
  private const float LOCK_ON_TEXTURE_WIDTH = 240.0f;
  private const float LOCK_ON_TEXTURE_HEIGHT = 131.0f;
  }
}
