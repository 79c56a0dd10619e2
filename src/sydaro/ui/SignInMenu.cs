/*
 * Holds the data for one radial menu entry: an icon region, a string id, a sound id and an enabled
 * flag. Values are fixed at construction and only read afterwards through the getters.
 */
using System.Runtime.CompilerServices;
using Microsoft.Phone.Tasks;
using microedition;
using microedition.m3g;
using Microsoft.VisualBasic;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using cynovik.ui;
using cynovik;
using cynovik.debug;
using Rectangle = cynovik.layout.Rectangle;
using Texture2D = microedition.m3g.Texture2D;
using cynovik.layout;
namespace sydaro.ui
{
      public class RadialMenuItem
      {
                  /// <summary>
                  /// Convenience form that creates the item enabled.
                  /// </summary>
                  public RadialMenuItem(ImageRegion icon, string stringId, string soundId) : this(icon, stringId, soundId, true)
        {
        }
        public RadialMenuItem(ImageRegion icon, string stringId, string soundId, bool enabled)
        {
            m_Icon = icon;
            m_StringId = stringId;
            m_SoundId = soundId;
            m_Enabled = enabled;
        }
        public string GetStringID()
        {
            return m_StringId;
        }
        public string GetSoundID()
        {
            return m_SoundId;
        }
        public ImageRegion GetIcon()
        {
            return m_Icon;
        }
        public bool GetEnabled()
        {
            return m_Enabled;
        }
        /// <summary>
        /// There is no setter, so changing whether an entry is enabled means building a new item.
        /// </summary>
        bool m_Enabled;
        string m_StringId;
        string m_SoundId;
        ImageRegion m_Icon;
      }
}
