using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

// The animation data of a model, read from its XML: the named animations (channels) with their frames,
// blending, triggers and windows, and the nodes that blended animations leave alone.
//
// <animdata blended="true">
//   <exclude node="head"/>
//   <anim id="drive" controller="drive_ctrl" start="0" end="30" blendtime="200" snap="false" loop="true">
//     <trigger id="shoot" frame="10"/>
//     <window id="fire" start="5" end="8"/>
//   </anim>
// </animdata>
public class AnimData3D
{
	public class AnimTrigger
	{
		public string m_Id;
		public int m_AtFrame;
	}

	public class AnimWindow
	{
		public string m_Id;
		public int m_StartFrame;
		public int m_EndFrame;
	}

	/// <summary>
	/// One anim element. A missing number reads as 0 and a missing flag as false.
	/// </summary>
	private class Channel
	{
		public string id;
		public string controller;
		public int startFrame;
		public int endFrame;
		public int blendTime;
		public bool blendSnap;
		public bool loop;
		public List<AnimTrigger> triggers = new List<AnimTrigger>();
		public List<AnimWindow> windows = new List<AnimWindow>();
	}

	/// <summary>
	/// Keyed by the filename exactly as passed, so two spellings of one path load it twice. Entries
	/// are never removed.
	/// </summary>
	private static Dictionary<string, AnimData3D> s_Cache = new Dictionary<string, AnimData3D>();
	/// <summary>
	/// Returned for unknown anim ids in place of null. These lists are shared by every instance, so
	/// callers must not add to them.
	/// </summary>
	private static List<AnimTrigger> s_NoTriggers = new List<AnimTrigger>();
	private static List<AnimWindow> s_NoWindows = new List<AnimWindow>();

	private bool m_Blended;
	private List<string> m_Excludes = new List<string>();
	private List<Channel> m_Channels = new List<Channel>();

	// The anim data of the file, loaded once; null when the file can't be read.
	public static AnimData3D GetAnimData3D(string filename)
	{
		AnimData3D data;
		if (!s_Cache.TryGetValue(filename, out data))
		{
			Stream stream = cynovik.VFS.GetVFS().OpenInputStream(filename);
			// An unreadable file is not cached, so each later call tries to open it again.
			// Malformed XML throws out of XElement.Load and also leaves nothing cached.
			if (stream == null)
			{
				return null;
			}
			using (stream)
			{
				data = Load(XElement.Load(stream));
			}
			s_Cache[filename] = data;
		}
		return data;
	}

	// Takes the anim data of the file into this one.
	public void Load(string filename)
	{
		AnimData3D data = GetAnimData3D(filename);
		if (data != null)
		{
			// The lists are shared with the cached instance, not copied, so changing them here
			// changes every user of that file. When the file can't be read, this object keeps what
			// it had.
			m_Blended = data.m_Blended;
			m_Excludes = data.m_Excludes;
			m_Channels = data.m_Channels;
		}
	}

	private static AnimData3D Load(XElement root)
	{
		AnimData3D data = new AnimData3D();
		// The nullable casts give null for a missing attribute, but throw FormatException for one
		// that is present and not a valid bool or int.
		data.m_Blended = (bool?)root.Attribute("blended") ?? false;
		foreach (XElement exclude in root.Elements("exclude"))
		{
			data.m_Excludes.Add((string)exclude.Attribute("node"));
		}
		foreach (XElement anim in root.Elements("anim"))
		{
			Channel channel = new Channel();
			channel.id = (string)anim.Attribute("id");
			channel.controller = (string)anim.Attribute("controller");
			channel.startFrame = (int?)anim.Attribute("start") ?? 0;
			channel.endFrame = (int?)anim.Attribute("end") ?? 0;
			channel.blendTime = (int?)anim.Attribute("blendtime") ?? 0;
			channel.blendSnap = (bool?)anim.Attribute("snap") ?? false;
			channel.loop = (bool?)anim.Attribute("loop") ?? false;
			foreach (XElement t in anim.Elements("trigger"))
			{
				AnimTrigger trigger = new AnimTrigger();
				trigger.m_Id = (string)t.Attribute("id");
				trigger.m_AtFrame = (int?)t.Attribute("frame") ?? 0;
				channel.triggers.Add(trigger);
			}
			foreach (XElement w in anim.Elements("window"))
			{
				AnimWindow window = new AnimWindow();
				window.m_Id = (string)w.Attribute("id");
				window.m_StartFrame = (int?)w.Attribute("start") ?? 0;
				window.m_EndFrame = (int?)w.Attribute("end") ?? 0;
				channel.windows.Add(window);
			}
			data.m_Channels.Add(channel);
		}
		return data;
	}

	private Channel GetChannel(string animId)
	{
		// Ids compare case-sensitively, and with two anims of the same id the first in the file
		// wins. A null id matches an anim with no id attribute.
		foreach (Channel channel in m_Channels)
		{
			if (channel.id == animId)
			{
				return channel;
			}
		}
		return null;
	}

	public bool IsBlended() { return m_Blended; }
	public int GetNumExcludes() { return m_Excludes.Count; }
	public string GetExclude(int index) { return m_Excludes[index]; }
	public int GetNumChannels() { return m_Channels.Count; }
	public string GetChannelAnimId(int index) { return m_Channels[index].id; }
	public bool GetChannelIsValid(string animId) { return GetChannel(animId) != null; }

	public string GetChannelAnimControllerName(string animId)
	{
		Channel c = GetChannel(animId);
		return c != null ? c.controller : null;
	}

	public int GetChannelBlendTime(string animId)
	{
		Channel c = GetChannel(animId);
		return c != null ? c.blendTime : 0;
	}

	public bool GetChannelBlendSnap(string animId)
	{
		Channel c = GetChannel(animId);
		return c != null && c.blendSnap;
	}

	public bool GetChannelLoop(string animId)
	{
		Channel c = GetChannel(animId);
		return c != null && c.loop;
	}

	public int GetChannelStartFrame(string animId)
	{
		Channel c = GetChannel(animId);
		return c != null ? c.startFrame : 0;
	}

	public int GetChannelEndFrame(string animId)
	{
		Channel c = GetChannel(animId);
		return c != null ? c.endFrame : 0;
	}

	public List<AnimTrigger> GetChannelTriggerList(string animId)
	{
		Channel c = GetChannel(animId);
		return c != null ? c.triggers : s_NoTriggers;
	}

	public List<AnimWindow> GetChannelWindowList(string animId)
	{
		Channel c = GetChannel(animId);
		return c != null ? c.windows : s_NoWindows;
	}
}
