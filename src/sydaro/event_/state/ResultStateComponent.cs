using System;
using System.Collections.Generic;
using cynovik.componentsold;
using cynovik;
using cynovik.serialization;
using bullet;

using sydaro.ui;
using sydaro.layers;
using sydaro.sound;

namespace sydaro.event_.state 
{
    /// <summary>
    /// The ResultStateComponent class.
    /// </summary>
  public class ResultStateComponent : RaceStateComponent
  {
    /// <summary>
    /// Registers the type under RaceStateComponent. Deserialize reads nothing from scene data.
    /// </summary>
    private static ComponentType result = new ComponentType
        (      
        "ResultStateComponent",
        RaceStateComponent.Type(),
        new ComponentType.CreateCallback(ResultStateComponent.Create),
        new ComponentType.DeserializeCallback(ResultStateComponent.Deserialize)
        );

        /// <summary>
        /// Type this instance.
        /// </summary>
    public static ComponentType Type()
    {
      return result;
    }

        /// <summary>
        /// Gets the type of the component.
        /// </summary>
    public override ComponentType GetType()
    {
      return ResultStateComponent.Type();
    }

        /// <summary>
        /// Create this instance.
        /// </summary>
    public static Component Create()
    {
      return new ResultStateComponent();
    }

        /// <summary>
        /// Deserialize the specified component and object_.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="object_"></param>
        /// <param name="sceneDeserializer"></param>
    public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
    {
    }

        /// <summary>
        /// Raises the frame update event.
        /// </summary>
        /// <param name="timestep">The time step.</param>
    protected override void OnFrameUpdate(Timestep timestep)
    {
      //For user invoked Single Events after the result layer has finished
      //move onto the end state.
      PostRaceLayoutLayer layer = m_ResultLayer as PostRaceLayoutLayer;

      // Only a PostRaceLayoutLayer can end this state. For the other layout layer types the cast
      // yields null and this branch is skipped.
      if(layer != null && layer.IsFinished())
      {
        // Checked first because the layer may already be off the stack.
        if(cynovik.app.Application.GetApplication().GetLayerStack().Contains(m_ResultLayer))
        {
          cynovik.app.Application.GetApplication().GetLayerStack().Remove(m_ResultLayer);
        }

        Finish();

        // Cleared after Finish, so later frames skip this branch and OnReset has nothing to
        // remove.
        m_ResultLayer = null;
      }
    }

        /// <summary>
        /// Raises the event event.
        /// </summary>
        /// <param name="event_">The event event.</param>
    public override bool OnEvent(Event event_)
    {
      // Events are never consumed here.
      return false;
    }

        /// <summary>
        /// Raises the activate event.
        /// </summary>
    protected override void OnActivate()
    {
			Sound resultsSound = new Sound("ui/unique/results/show", new btVector3(), true);

      // set certain visual elements based on the end race status
      NFSScene nfsScene = m_RaceLayer.GetNFSScene();
      RaceLayer raceLayer = m_RaceLayer;
      RaceComponent raceComponent = raceLayer.GetRaceComponent();

      // Both drivers go to the results state and traffic returns to default.
      raceComponent.SetDriverStates(RaceComponent.DriverStateMod.DRIVER_STATE_RESULTS, RaceComponent.DriverStateMod.DRIVER_STATE_RESULTS, RaceComponent.TrafficState.TRAFFIC_DEFAULT);

      // Multiplayer wins over the cop/racer split. Only in single player does the local driver's
      // role pick the screen.
      if (raceComponent.IsMultiplayer())
      {
        m_ResultLayer = LayoutLayerFactory.GetInstance().CreateLayoutLayer( (int)Screen.SCREEN_MULTI_RESULTS );
      }
      else if (raceComponent.GetLocalDriver().IsCop())
      {
        m_ResultLayer = LayoutLayerFactory.GetInstance().CreateLayoutLayer( (int)Screen.SCREEN_INGAME_COPWIN );
      }
      else
      {
        m_ResultLayer = LayoutLayerFactory.GetInstance().CreateLayoutLayer( (int)Screen.SCREEN_INGAME_RACERWIN );
      }

      // Pushed here. OnFrameUpdate or OnReset removes it.
      cynovik.app.Application.GetApplication().GetLayerStack().Push(m_ResultLayer);

      // Disable the HUD while the results are displayed
      raceLayer.GetHUDLayer().SetVisible( false );
    }

        /// <summary>
        /// Raises the reset event.
        /// </summary>
    protected override void OnReset()
    {
      // Tolerates a null layer or one already removed, so calling reset more than once does no
      // harm.
      if(m_ResultLayer != null && cynovik.app.Application.GetApplication().GetLayerStack().Contains(m_ResultLayer))
      {
        cynovik.app.Application.GetApplication().GetLayerStack().Remove(m_ResultLayer);
      }

      m_ResultLayer = null;
    }

    LayoutLayer m_ResultLayer;
  }

}
