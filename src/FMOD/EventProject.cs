/*
 * Root event group of one loaded project file. It keeps the path it was loaded from and the
 * ContentManager its sound definitions share, which EventSystem.unload uses to match them.
 */
using System;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;

namespace FMOD
{
    public class EventProject : EventGroup
    {
        public string fullName;
        public ContentManager Content;

        public EventProject(ContentManager content, String fullname, EventSystem es, XElement elem)
            : base(es, null, elem)
        {
            Content = content;
            fullName = fullname;
        }

        public FMOD_RESULT release()
        {
            return FMOD_RESULT.FMOD_OK;
        }
    }
}
