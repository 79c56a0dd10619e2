using cynovik;
using microedition.m3g;
using System.Collections.Generic;

/// <summary>
/// Animation controller for M3G models
/// </summary>
public class AnimPlayer3D
{
	/// <summary>
	/// Signalling interface for objects interested in Trigger events
	/// </summary>
	public interface TriggerListener
	{
		void OnAnimTrigger(string triggerId,AnimPlayer3D source);
	}

	/// <summary>
	/// Signalling interface for objects interested in Window events
	/// </summary>
	public interface WindowListener
	{
		void OnAnimWindowStart(string windowId,int windowStartTime,int windowEndTime,AnimPlayer3D source);
		void OnAnimWindowUpdate(string windowId,int windowStartTime,int windowEndTime,AnimPlayer3D source,float windowFraction);
		void OnAnimWindowEnd(string windowId,int windowStartTime,int windowEndTime,AnimPlayer3D source);
	}

	/// <summary>
	/// Represents a single named animation channel with its own filter for blending.
	/// Each blended AnimPlayer3D has 1 or more AnimChannels
	/// </summary>
	public class AnimChannel
	{
		public microedition.m3g.AnimationController m_AnimationController;
		public SignalFilter m_SignalFilter;
	}

	public const int ANIMFLAG_NONE			=0;
	public const int ANIMFLAG_ANIMATING		=2;
	public const int ANIMFLAG_REVERSE		=4;
	public const int ANIMFLAG_LOOP			=8;
	public const int ANIMFLAG_RESTART		=16;
	public const int ANIMFLAG_SNAPWEIGHTS	=32;
	public const int ANIMFLAG_VALID			=64;
	public const int ANIMFLAG_DEFAULT_POSE	=128;

	public const int ANIMFLAG_RESTART_LOOP	=((ANIMFLAG_RESTART)|(ANIMFLAG_LOOP));

	private string									m_AnimId;				//current anim - used for start, end, fps etc...

	private float										m_FrameTime;			//time for 1 frame in ms
	private float										m_AnimTime;				//During an animation - current time on M3G timescale
	private int											m_AnimStartTime;		//start time in M3G timescale
	private int											m_AnimEndTime;			//end time in M3G timescale

	private float										m_PlaybackSpeed;		//playback speed multiplier. 1.0 is normal. 2.0 is twice fast

	private int											m_Flags;

	private microedition.m3g.Node		m_Node;					//The node to be animated

	private List<microedition.m3g.Node>	m_ExcludeNodes;			//When blending - list of nodes that want to override

	private float										m_WorldTime;			//monotonic running time. never moves backwards

	private AnimData3D								m_AnimData3D;			//AnimData3d defining the current model
	private Dictionary<string,AnimChannel>	m_AnimChannelMap;		//Map of all the anim channels defined in this currently active model

	private TriggerListener						m_TriggerListener;		//Optional listener for when we pass a trigger
	private WindowListener						m_WindowListener;		//Optional listener for when we are interested in windows

	/// <summary>
	/// Not copyable
	/// </summary>
	private AnimPlayer3D(AnimPlayer3D param)
	{
	}

	/// <summary>
	/// Creates an AnimPlayer3D with no node, no anim data and normal playback speed
	/// </summary>
	public AnimPlayer3D()
	{
		m_AnimId=null;
		m_FrameTime=40.0f;
		m_AnimTime=0.0f;
		m_AnimStartTime=0;
		m_AnimEndTime=0;
		m_PlaybackSpeed=1.0f;
		m_Flags=ANIMFLAG_NONE;
		m_Node=null;
		m_ExcludeNodes=new List<microedition.m3g.Node>();
		m_WorldTime=0.0f;
		m_AnimData3D=null;
		m_AnimChannelMap=new Dictionary<string,AnimChannel>();
		m_TriggerListener=null;
		m_WindowListener=null;
	}

	/// <summary>
	/// Associates an M3G node with the AnimPlayer3D, and also specifies the xml AnimData
	/// for that node.  For single-channel models (ie non-blended), a call to new AnimPlayer3D()
	/// followed by SetNode() should be sufficient in order to load an animation etc with little
	/// fuss. 
	/// </summary>
	/// <param name="node">The M3G model root node</param>
	/// <param name="animData">The AnimData3d that corresponds to the model</param>
	public void SetNode(microedition.m3g.Node node,AnimData3D animData)
	{
		m_Node=node;
		m_AnimData3D=animData;

		//Reset everything
		m_AnimChannelMap.Clear();	
		m_ExcludeNodes.Clear();
		
		if((m_AnimData3D!=null)&&(m_AnimData3D.IsBlended()))//we have an animdata and its blended
		{
			//Build list of node excludes (normally so that we dont override facial anims)

			int numExcludes=m_AnimData3D.GetNumExcludes();
			for(int i=0;i<numExcludes;i++)
			{
				string nodeName=m_AnimData3D.GetExclude(i);
				Node foundNode=Model.FindLocatorNode(nodeName,m_Node);
				if(foundNode!=null)
				{
					m_ExcludeNodes.Add(foundNode);
				}
			}

			//For each channel in the anim data create an anim channel with "weight sum filter" (filter swept over the channel blend time)
			
			int numChannels=m_AnimData3D.GetNumChannels();
			for(int i=0;i<numChannels;i++)
			{
				//first anim is set to full weight, rest are 0 to start
				float initialValue=i==0?1.0f:0.0f;
				string channelAnimId=animData.GetChannelAnimId(i);
				
				//Create anim channel
				AnimChannel animChannel=new AnimChannel();	
				string channelControllerName=animData.GetChannelAnimControllerName(channelAnimId);
				AnimationController animController=Model.FindAnimationController(channelControllerName,m_Node);
					
				animChannel.m_AnimationController=animController;
				
				//Read the blendtime specified on the animation
				int blendTime=animData.GetChannelBlendTime(channelAnimId);
				if(blendTime<=0) blendTime=1;//0 = instant not ok
				SignalFilter channelFilter=new SignalFilter(1,blendTime,initialValue);
				animChannel.m_SignalFilter=channelFilter;

				m_AnimChannelMap[channelAnimId]=animChannel;
			}
		}
		
	}

	/// <summary>
	/// Returns the current M3G Node assigned to this AnimPlayer3D
	/// </summary>
	public microedition.m3g.Node GetNode()
	{
		return m_Node;
	}

	/// <summary>
	/// Returns the AnimData3D data block for the currently loaded model
	/// </summary>
	/// <returns></returns>
	public AnimData3D GetAnimData3D()
	{
		return m_AnimData3D;
	}

	/// <summary>
	/// Returns true if the current model is a blended one.
	/// </summary>
	/// <returns></returns>
	public bool IsBlended()
	{
		return (m_AnimChannelMap.Count!=0);
	}

	/// <summary>
	/// Use this to apply default pose instead of an anim
	/// </summary>
	/// <param name="enable"></param>
	public void SetDefaultPose(bool enable)
	{
		if(enable) { m_Flags|=ANIMFLAG_DEFAULT_POSE; }
		else { m_Flags&=(~ANIMFLAG_DEFAULT_POSE); }
	}

	/// <summary>
	/// Calls the animate methods on this AnimPlayer3D node tree
	/// </summary>
	private void UpdateNode()
	{
		//Small sanity check: If the node was set to null, dont crash when calling this function
		if(m_Node!=null)
		{
			if(IsBlended())
			{
				//Apply animation at world time in all nodes except the excludes

				int numOverrideNodes=m_ExcludeNodes.Count;

				//temporarily prevent excluded nodes from being animated
				for(int i=0;i<numOverrideNodes;i++)
				{
					m_ExcludeNodes[i].SetAnimateEnable(false);
				}
				m_Node.Animate((int)m_WorldTime);

				//Apply the exclude nodes, but in the animations time-space (not the world time)
				for(int i=0;i<numOverrideNodes;i++)
				{
					//Re-enable animation
					m_ExcludeNodes[i].SetAnimateEnable(true);
					m_ExcludeNodes[i].Animate((int)m_AnimTime);
				}
			}
			else
			{
				//Just animate the node at the specified anim frame
				m_Node.Animate((int)m_AnimTime);
			}
		}
	}

	/// <summary>
	/// Starts playing the specified anim. Calling this again for the same
	/// animId while already playing will do nothing (thought the anim must be found
	/// in the xml file) - this is to make behn contoller friendly.
	/// 
	/// To force restart an animation, call setanim with ANIMFLAG_RESTART as the last param.
	/// 
	/// This function wont actually apply the anim until an animation
	/// update cycle has been executed by calling UpdateAnim() with
	/// a timedelta in ms.
	/// </summary>
	/// <param name="animID">name of anim</param>
	public void SetAnim(string animID)
	{
		SetAnim(animID,0);		
	}

	/// <summary>
	/// Starts playing the specified anim. See above for more details
	/// </summary>
	/// <param name="animId">Name or the anim to start playing</param>
	/// <param name="animFlags">Bitflags.
	/// <li>ANIMFLAG_REVERSE - plays the anim backwards</li>
	/// <li>ANIMFLAG_RESTART </li>
	/// <li>ANIMFLAG_LOOP </li>
	/// </param>
	public void SetAnim(string animId,int animFlags)
	{
		if(m_AnimData3D==null) return;

		bool forceRestart=(((animFlags&ANIMFLAG_RESTART)!=0)?true:false);//maybe we should force it
		bool snapWeights=(((animFlags&ANIMFLAG_SNAPWEIGHTS)!=0)||m_AnimData3D.GetChannelBlendSnap(animId));//maybe we should snap the weights
		bool loopFlag=(((animFlags&ANIMFLAG_LOOP)!=0)||m_AnimData3D.GetChannelLoop(animId));
		bool validFlag=m_AnimData3D.GetChannelIsValid(animId);

		if((forceRestart)||(m_AnimId!=animId)||(!IsAnimating()))//only if we are not already playing this anim, or force
		{
			if((m_AnimId==null)||(m_AnimId==""))
			{
				//if we are coming from nothing, then dont bother blending
				snapWeights=true;
			}
			
			//Set the new animId
			m_AnimId=animId;


			//Get the frame start and end from the xml
			int animStartFrame=m_AnimData3D.GetChannelStartFrame(animId);
			int animEndFrame=m_AnimData3D.GetChannelEndFrame(animId);

			//Convert these to M3G time
			m_AnimStartTime=(int)(animStartFrame*m_FrameTime);
			m_AnimEndTime=(int)(animEndFrame*m_FrameTime);

			//Set the start time depending on whether we are playing reverse or not (also convert to M3G time)
			if(((m_Flags|animFlags)&ANIMFLAG_REVERSE)!=0)
			{
				m_AnimTime=m_AnimEndTime;
			}
			else
			{
				m_AnimTime=m_AnimStartTime;
			}

			//Set weights for the filters
			foreach(KeyValuePair<string,AnimChannel> channelPair in m_AnimChannelMap)
			{
				string channelAnimId=channelPair.Key;
				AnimChannel animChannel=channelPair.Value;
				
				float filterTarget;
				if(channelAnimId==animId)
				{
					filterTarget=1.0f;
					if(animChannel.m_AnimationController!=null)
					{
						//Prevent playing twice by shifting the controller start to match the current world time
						animChannel.m_AnimationController.SetPosition(0,(int)m_WorldTime); 
					}
				}
				else
				{
					filterTarget=0.0f;
				}

				//Are we snapping all the channel weights or blending them in gradually
				if(snapWeights)
				{
					animChannel.m_SignalFilter.SetSteadyState(filterTarget);
				}
				else
				{
					animChannel.m_SignalFilter.SetTargetValue(filterTarget);
				}
			}
		}
		else
		{
			//if we are not restarting, and we are already playing this anim then 
			//dont change things, but check that current frame isnt out of range
			if(m_AnimTime>m_AnimEndTime)
			{
				m_AnimTime=m_AnimEndTime;
			}
			else if(m_AnimTime<m_AnimStartTime)
			{
				m_AnimTime=m_AnimStartTime;
			}
		}
		
		//Set playback flags for loop and valid
		int flags=ANIMFLAG_ANIMATING;
		if(loopFlag) flags|=ANIMFLAG_LOOP;
		flags|=((m_Flags|animFlags)&ANIMFLAG_REVERSE);
		if(validFlag) flags|=ANIMFLAG_VALID;
		m_Flags=flags;

		//Update once to make sure the model is in the correct state before SetAnim() returns.
		UpdateWeights(0);
		UpdateNode();
	}

	private void UpdateWeights(float timeStep)
	{
		if(!IsBlended()) return;
		
		//Update the channel filters and sum the weights
		float sum=0.0f;
		foreach(KeyValuePair<string,AnimChannel> channelPair in m_AnimChannelMap)
		{
			AnimChannel animChannel=channelPair.Value;

			animChannel.m_SignalFilter.Update((int)timeStep);
			float filteredValue=animChannel.m_SignalFilter.GetFilteredValue();
			sum+=filteredValue;
		}

		//Normalise weights and give to m3g
		ApplyWeights(sum);
	}

	private void ApplyWeights(float weightSum)
	{
		bool startalize=((weightSum==0.0f)||((m_Flags&ANIMFLAG_VALID)==0));

		//Look up the sum of all the filters and use it to retrieve the current
		//filter value, and divide it by the sum of all filters (thus normalising the anims)
		float weightNormalisation=1.0f/weightSum;
		foreach(KeyValuePair<string,AnimChannel> channelPair in m_AnimChannelMap)
		{
			AnimChannel animChannel=channelPair.Value;
				
			if(animChannel.m_AnimationController!=null)
			{
				float filteredValue=animChannel.m_SignalFilter.GetFilteredValue();
				float finalValue=weightNormalisation*filteredValue;
				if(startalize)
				{
					finalValue=0.0f;
				}
				animChannel.m_AnimationController.SetWeight(finalValue);
			}
		}
	}

	/// <summary>
	/// Called once per game loop. 
	/// Updates the timing artifacts for the current animation and applies it to the node.
	/// </summary>
	/// <param name="timeStep">The time delta in ms since the last call</param>
	private void UpdateAnimTime(float timeStep)
	{		
		//Bail if not animating
		if((m_Flags&ANIMFLAG_ANIMATING)==0) return;
		
		//Apply playback speed to timestep, and increase run-time
		float playback_timestep=timeStep*m_PlaybackSpeed;
		m_WorldTime+=playback_timestep;
		
		//Apply anim to model
		if((m_Flags&ANIMFLAG_REVERSE)!=0)
		{			
			m_AnimTime-=playback_timestep;
			if(m_AnimTime<m_AnimStartTime)
			{
				if((m_Flags&ANIMFLAG_LOOP)!=0)
				{	
					if(playback_timestep<(m_AnimEndTime-m_AnimStartTime))
					{
						m_AnimTime=(m_AnimTime+m_AnimEndTime-m_AnimStartTime);
					}
					else
					{
						m_AnimTime=m_AnimEndTime;
					}
				}
				else
				{
					m_AnimTime=m_AnimStartTime;
					m_Flags&=~ANIMFLAG_ANIMATING;
				}
			}
		}
		else
		{
			//This is where the animation is supposed to be animated by the M3G model
			float oldAnimTime=m_AnimTime;
			m_AnimTime+=playback_timestep;

			//Fire triggers...
			if(m_TriggerListener!=null)
			{
				List<AnimData3D.AnimTrigger> triggerList=m_AnimData3D.GetChannelTriggerList(m_AnimId);

				//Loop through the triggers in case several bunch together in this frame
				foreach(AnimData3D.AnimTrigger t in triggerList)
				{						
					float triggerTime=t.m_AtFrame*m_FrameTime;
					//If last update was before this trigger was due, and this update is after the trigger has come due...
					if((oldAnimTime<triggerTime)&&(m_AnimTime>=triggerTime))
					{
						string triggerId=t.m_Id;
						m_TriggerListener.OnAnimTrigger(triggerId,this);
					}
				}
			}

			//Fire window start and end events...
			if(m_WindowListener!=null)
			{
				List<AnimData3D.AnimWindow> windowList=m_AnimData3D.GetChannelWindowList(m_AnimId);

				//Loop through the windows in case several bunch together in this frame
				foreach(AnimData3D.AnimWindow w in windowList)
				{
					float windowStartTime=w.m_StartFrame*m_FrameTime;
					float windowEndTime=w.m_EndFrame*m_FrameTime;
					
					//Was the Update call crossing the line for starting a window?
					bool windowEventFired=false;
					if((oldAnimTime==(float)m_AnimStartTime)||(oldAnimTime<windowStartTime))
					{
						if(m_AnimTime>=windowStartTime)
						{
							string windowId=w.m_Id;
							m_WindowListener.OnAnimWindowStart(windowId,(int)windowStartTime,(int)windowEndTime,this);
							windowEventFired=true;
						}
					}
					
					//Was the update call make the ending of the window ?
					if(oldAnimTime<windowEndTime)
					{
						if(m_AnimTime>=windowEndTime)
						{
							string windowId=w.m_Id;
							m_WindowListener.OnAnimWindowEnd(windowId,(int)windowStartTime,(int)windowEndTime,this);
							windowEventFired=true;
						}
					}
					
					//Were we in the middle of a window and still are
					if((!windowEventFired)&&(oldAnimTime>windowStartTime)&&(oldAnimTime<windowEndTime)&&(m_AnimTime<windowEndTime))
					{
						string windowId=w.m_Id;

						//Before firing event, calculate a fraction of where we are inside it
						int length=(int)(windowEndTime-windowStartTime);

						float fraction=0.0f;
						if(length!=0)//avoid divide by zero
						{
							fraction=(m_AnimTime-windowStartTime)/length;
						}
						m_WindowListener.OnAnimWindowUpdate(windowId,(int)windowStartTime,(int)windowEndTime,this,fraction);
					}
				}
			}



			//Did we go past the end of the anim ?
			if(m_AnimTime>m_AnimEndTime)
			{
				if((m_Flags&ANIMFLAG_LOOP)!=0)
				{	
					if(playback_timestep<(m_AnimEndTime-m_AnimStartTime))
					{
					m_AnimTime=(m_AnimTime-m_AnimEndTime+m_AnimStartTime);
					}
					else
					{
						//if we go past the middle of the start after a couple of loops
						//just clamp at end.
						m_AnimTime=m_AnimEndTime;
					}
				}
				else
				{
					m_AnimTime=m_AnimEndTime;
					m_Flags&=~ANIMFLAG_ANIMATING;//clear the flag for playing (its not playing anymore)
				}
			}
		}
	}

	/// <summary>
	/// Updates the animation in the playing node. Should be called once per frame on the scene graph.
	/// </summary>
	/// <param name="timeStep">The time delta in ms since the last call</param>
	public void UpdateAnim(float timeStep)
	{
		UpdateWeights(timeStep);
		UpdateAnimTime(timeStep);
		UpdateNode();
	}

	/// <summary>
	/// Gets the name of the anim that is playing
	/// </summary>
	/// <returns>The name of the current anim</returns>
	public string GetAnimID()
	{
		return m_AnimId;
	}

	/// <summary>
	/// Returns true if an animation is currently playing (not paused,or completed)
	/// </summary>
	/// <returns></returns>
	public bool IsAnimating()
	{
		return ((m_Flags&ANIMFLAG_ANIMATING)!=0);
	}

	/// <summary>
	/// Returns true if the currently playing animation is playing in reverse
	/// </summary>
	/// <returns></returns>
	public bool IsReverse()
	{
		return ((m_Flags&ANIMFLAG_REVERSE)!=0);
	}

	/// <summary>
	/// Returns true if the current anim is in a looping state
	/// </summary>
	/// <returns></returns>
	public bool IsLooping()
	{
		return ((m_Flags&ANIMFLAG_LOOP)!=0);
	}

	/// <summary>
	/// Returns true if the current anim was set to be valid - remembers validity after ceasing to animate (ie finishing)
	/// </summary>
	/// <returns></returns>
	public bool IsValid()
	{
		return ((m_Flags&ANIMFLAG_VALID)!=0);
	}

	/// <summary>
	/// Set whether we are animating - use to pause and unpause.
	/// Anim must already be playing.
	/// </summary>
	/// <param name="animating"></param>
	public void SetAnimating(bool animating)
	{
		if(animating) {  m_Flags|=ANIMFLAG_ANIMATING; }
		else { m_Flags&=~ANIMFLAG_ANIMATING; }
	}

	/// <summary>
	/// Sets whether or not the animation direction is reversed.
	/// Not that the viewable change is instantaneous, ie its possible to make
	/// the anim jump (but not leap)
	/// </summary>
	/// <param name="reverse"></param>
	public void SetReverse(bool reverse)
	{
		if(reverse) {  m_Flags|=ANIMFLAG_REVERSE; }
		else { m_Flags&=~ANIMFLAG_REVERSE; }
	}

	/// <summary>
	/// Returns the current time index of the currently playing anim (in ms)
	/// </summary>
	/// <returns></returns>
	public int GetAnimTime()
	{
		return (int)(m_AnimTime-(float)m_AnimStartTime);//convert from m3g to normal
	}

	/// <summary>
	/// Returns the current time in M3G time
	/// </summary>
	/// <returns></returns>
	public int GetAnimWorldTime()
	{
		return (int)m_AnimTime;
	}

	/// <summary>
	/// Gets the current world frame
	/// </summary>
	/// <returns></returns>
	public int GetAnimWorldFrame()
	{
		return (int)(m_AnimTime/m_FrameTime);
	}

	/// <summary>
	/// Sets the animation to the specified time index (in ms)
	/// </summary>
	/// <param name="time"></param>
	public void SetAnimTime(float time)
	{
		m_AnimTime=(m_AnimStartTime+time);//convert from normal to m3g
		
		UpdateNode();
	}

	/// <summary>
	/// Sets the animation to the specified time index (in M3G time)
	/// </summary>
	/// <param name="time"></param>
	public void SetAnimWorldTime(float time)
	{
		m_AnimTime=time;
		
		UpdateNode();
	}

	/// <summary>
	/// Gets the duration of the current anim. May depend on the playback speed
	/// </summary>
	/// <returns></returns>
	public int GetAnimDuration()
	{
		float frameLength=m_AnimEndTime-m_AnimStartTime;
		float time=frameLength/m_PlaybackSpeed;
		return (int)time;
	}

	/// <summary>
	/// Gets the start time of the current anim
	/// </summary>
	/// <returns></returns>
	public int GetStartTime()
	{
		return m_AnimStartTime;
	}

	/// <summary>
	/// Gets the end time of the current anim
	/// </summary>
	/// <returns></returns>
	public int GetEndTime()
	{
		return m_AnimEndTime;
	}

	/// <summary>
	/// Returns the time (in ms) for 1 frame
	/// </summary>
	/// <returns></returns>
	public float GetFrameTime()
	{
		return m_FrameTime;
	}

	/// <summary>
	/// Sets the time (in ms) for 1 frame (16.6 is 1 frame at 60fps)
	/// </summary>
	/// <param name="frameTime"></param>
	public void SetFrameTime(float frameTime)
	{
		m_FrameTime=frameTime;
	}

	/// <summary>
	/// Sets the frame time given as frames per second. (60fps is smooth, 30fps is choppy)
	/// </summary>
	/// <param name="fps"></param>
	public void SetFramesPerSecond(float fps)
	{
		m_FrameTime=1000.0f/fps;
	}

	/// <summary>
	/// Sets the speed of the anim - 1.0 is normal speed, use  2.0f for double speed etc
	/// </summary>
	/// <param name="speed"></param>
	public void SetPlaybackSpeed(float speed)
	{
		m_PlaybackSpeed=speed;
	}
 
	/// <summary>
	/// Returns the playback speed as a float - 2 for twice as fast etc..
	/// </summary>
	/// <returns></returns>
	public float GetPlaybackSpeed()
	{
		return m_PlaybackSpeed;
	}

	public void SetDuration(float time)
	{
		int numFrames=m_AnimEndTime-m_AnimStartTime;
		m_PlaybackSpeed=numFrames/time;
	}

	/// <summary>
	/// Jumps the animation exactly count number of frames.
	/// Negative frames count DO work (start jumping from end..)
	/// </summary>
	/// <param name="count"></param>
	public void StepFrame(int count)
	{
		int stepTime=(int)(count*m_FrameTime);

		//if we have a negative step time, convert it to a positive step time
		//by wrapping with length of anim
		while((stepTime<0)&&(m_AnimEndTime>m_AnimStartTime))
		{
			stepTime=stepTime+(m_AnimEndTime-m_AnimStartTime);
		}

		//Restart the anim if step runs over end of a non-looping anim
		if(!IsLooping())
		{
			while((m_AnimEndTime>m_AnimStartTime)&&(stepTime>(IsReverse()?(m_AnimTime-m_AnimStartTime):(m_AnimEndTime-m_AnimTime))))
			{
				stepTime-=(int)(IsReverse()?(m_AnimTime-m_AnimStartTime):(m_AnimEndTime-m_AnimTime));
				UpdateAnim((IsReverse()?(m_AnimTime-m_AnimStartTime):(m_AnimEndTime-m_AnimTime))/m_PlaybackSpeed);
				SetAnim(GetAnimID(),ANIMFLAG_RESTART);
			}
		}

		UpdateAnim(stepTime/m_PlaybackSpeed);
	}

	/// <summary>
	/// Sets the trigger listener delegate (so other game objects can listen for triggers)
	/// </summary>
	/// <param name="listener"></param>
	public void SetTriggerListener(TriggerListener listener)
	{
		m_TriggerListener=listener;
	}

	/// <summary>
	/// Get the trigger listener
	/// </summary>
	/// <returns></returns>
	public TriggerListener GetTriggerListener()
	{
		return m_TriggerListener;
	}

	/// <summary>
	/// Sets the window listener delegate (so other game objects can be notifed of when windows start or end
	/// </summary>
	/// <param name="listener"></param>
	public void SetWindowListener(WindowListener listener)
	{
		m_WindowListener=listener;
	}

	/// <summary>
	/// Gets the current window listener
	/// </summary>
	/// <returns></returns>
	public WindowListener GetWindowListener()
	{
		return m_WindowListener;
	}

	/// <summary>
	/// Returns true if the current frame is past the anim trigger
	/// </summary>
	/// <param name="triggerId"></param>
	/// <returns></returns>
	public bool IsPastTrigger(string triggerId)
	{
		List<AnimData3D.AnimTrigger> triggerList=m_AnimData3D.GetChannelTriggerList(m_AnimId);

		foreach(AnimData3D.AnimTrigger t in triggerList)
		{
			if (triggerId==t.m_Id)
			{
				float triggerTime=t.m_AtFrame*m_FrameTime;
				if(m_AnimTime>=triggerTime) return true;
			}
		}

		//if the id wasnt found, assume not past...
		return false;		
	}

	/// <summary>
	/// Returns true if the current frame is inside the window = useful to check if a fire window is in effect
	/// </summary>
	/// <param name="windowId"></param>
	/// <returns></returns>
	public bool IsInWindow(string windowId)
	{
		List<AnimData3D.AnimWindow> windowList=m_AnimData3D.GetChannelWindowList(m_AnimId);

		foreach(AnimData3D.AnimWindow t in windowList)
		{
			if(windowId==t.m_Id)
			{
				float windowStartTime=t.m_StartFrame*m_FrameTime;
				float windowEndTime=t.m_EndFrame*m_FrameTime;

				if((m_AnimTime>=windowStartTime)&&(m_AnimTime<=windowEndTime))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Used for manual blends (ie not from other anims) - sets all weights to 0.
	/// </summary>
	public void SetZeroWeights()
	{
		foreach(KeyValuePair<string,AnimChannel> channelPair in m_AnimChannelMap)
		{					
			AnimChannel animChannel=channelPair.Value;
			animChannel.m_SignalFilter.SetSteadyState(0.0f);

			if(animChannel.m_AnimationController!=null)
			{
				animChannel.m_AnimationController.SetWeight(0.0f);
			}
		}
	}

	/// <summary>
	/// Sets the blend-weights manually, forcing the weights to the specified values and their sum to equal 1.0f. If 3 or
	/// more anims, normalize their sums to 1.0f by dividing each by the sum of the three weights.  Example: Anim1Weight, 
	/// Anim2Weight, Anim3Weight = 0.2f, 0.1f, 0.1f. Then do: <br />
	/// weight1 = .2f/(.2f+.1f+.1f)
	/// weight2 = .1f/(.2f+.1f+.1f)
	/// weight3 = .1f/(.2f+.1f+.1f)
	/// </summary>
	/// <param name="anim1Weight">Weight of anim1</param>
	public void SetBlend(string anim1,string anim2,float anim1Weight)
	{
		foreach(KeyValuePair<string,AnimChannel> channelPair in m_AnimChannelMap)
		{
            string channelAnimId = channelPair.Key;
			AnimChannel animChannel=channelPair.Value;

			float filterTarget = 0.0f;
			if (channelAnimId == anim1)
			{
				filterTarget = anim1Weight;
			}
			else if (channelAnimId == anim2)
			{
				filterTarget = 1.0f - anim1Weight;
			}

			//It seems that due to our weight filters averaging over 200ms we get an odd toggling between
			//positions, when this smoothing is then summed when we get a weird mixing effect.
			//To prevent it we just set the weights manually.
			animChannel.m_SignalFilter.SetSteadyState(filterTarget);
			if(animChannel.m_AnimationController!=null)
			{
				animChannel.m_AnimationController.SetWeight(filterTarget);
			}
		}

	}

    /// <summary>
    /// Sets a target for the blend-weights manually, forcing a lerp between the current weights and their target sum to equal 1.0f. If 3 or
    /// more anims, normalize their sums to 1.0f by dividing each by the sum of the three weights.  Example: Anim1Weight, 
    /// Anim2Weight, Anim3Weight = 0.2f, 0.1f, 0.1f. Then do: <br />
    /// weight1 = .2f/(.2f+.1f+.1f)
    /// weight2 = .1f/(.2f+.1f+.1f)
    /// weight3 = .1f/(.2f+.1f+.1f)
    /// </summary>
    /// <param name="anim1Weight">Weight of anim1</param>
	public void SetTargetBlend(string anim1,string anim2,float anim1Weight)
	{
		foreach(KeyValuePair<string,AnimChannel> channelPair in m_AnimChannelMap)
		{
            string channelAnimId = channelPair.Key;
			AnimChannel animChannel=channelPair.Value;

			float filterTarget = 0.0f;
			if (channelAnimId == anim1)
			{
				filterTarget = anim1Weight;
			}
			else if (channelAnimId == anim2)
			{
				filterTarget = 1.0f - anim1Weight;
			}

			animChannel.m_SignalFilter.SetTargetValue(filterTarget);
		}

	}

	/// <summary>
	/// Advances the world time only and applies it to the node (for manually blended anims).
	/// </summary>
	/// <param name="timeStep">The time delta in ms since the last call</param>
	public void UpdateBlend(float timeStep)
	{
		float playback_timestep=timeStep*m_PlaybackSpeed;
		m_WorldTime+=playback_timestep;

		UpdateNode();
	}
}
