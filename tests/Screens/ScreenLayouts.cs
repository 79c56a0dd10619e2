using System;
using System.Collections.Generic;
using System.IO;
using cynovik;
using cynovik.app;
using cynovik.layout;
using cynovik.serialization;
using cynovik.serialization.serialization;
using sydaro.ui;
using Xunit;
using Array = cynovik.serialization.Array;
using Object = cynovik.serialization.Object;
using Path = System.IO.Path;

namespace Tests.Screens
{
    // Layout data as the layout tools write it: each layout a list of entities placed by their anchors and offsets.
    public class ScreenLayouts
    {
        /// <summary>
        /// One database holds every layout of a single Load.
        /// </summary>
        private Database m_Db = new Database();
        private List<Object> m_Layouts = new List<Object>();
        private List<Object> m_Entities;
        /// <summary>
        /// Row index within the current layout; Layout() sets it back to 0.
        /// </summary>
        private int m_Row;
        /// <summary>
        /// Static, so every Load in the process writes a new file (layouts0.xml.sb,
        /// layouts1.xml.sb, …) and none overwrites an earlier one.
        /// </summary>
        private static int s_Loads;

        public ScreenLayouts Layout(string layoutId)
        {
            Object layout = m_Db.CreateObject();
            layout.Set("layoutId", layoutId);
            m_Entities = new List<Object>();
            layout.Set<Array>("entities", List(m_Entities));
            m_Layouts.Add(layout);
            m_Row = 0;
            return this;
        }

        // An empty box of 40x40 (in a column down the left), as the screens animate and read them.
        public ScreenLayouts Boxes(params string[] names)
        {
            foreach (string name in names)
            {
                Box("HELPERRECT", name, null);
            }
            return this;
        }

        public ScreenLayouts Sub(string name, string layoutId)
        {
            Box("SUBLAYOUT", name, layoutId);
            return this;
        }

        public ScreenLayouts Images(params string[] names)
        {
            foreach (string name in names)
            {
                Box("IMAGE", name, null);
            }
            return this;
        }

        // An entity of the given type with its top left corner at (x, y).
        public ScreenLayouts At(string type, string name, float x, float y)
        {
            // Always a 40x40 rectangle from (x, y), and unlike Box it does not take a row.
            Add(type, name, null, new List<Object> { Vertex(x, y), Vertex(x + 40, y + 40) });
            return this;
        }

        // A helper point at (x, y).
        public ScreenLayouts Point(string name, float x, float y)
        {
            // Both vertices are at the same place, giving a point of zero size.
            Add("HELPERPOINT", name, null, new List<Object> { Vertex(x, y), Vertex(x, y) });
            return this;
        }

        private void Box(string type, string name, string layoutId)
        {
            // Row n spans n × 50 to n × 50 + 40; for example, row 3 covers 150–190. The 10-unit
            // gaps keep tap centres from landing in a neighbour. Box, Sub and Images take a row;
            // At and Point do not.
            float top = 50 * m_Row++;
            Add(type, name, layoutId, new List<Object> { Vertex(0, top), Vertex(40, top + 40) });
        }

        private void Add(string type, string name, string layoutId, List<Object> vertices)
        {
            Object e = m_Db.CreateObject();
            e.Set("type", type);
            e.Set("entityName", name);
            e.Set("colorId", "WHITE");
            e.Set("blendMode", "ALPHA");
            e.Set<float>("width", 40);
            e.Set<float>("height", 40);
            // Only sublayout entities name a layout.
            if (layoutId != null)
            {
                e.Set("layout", layoutId);
            }
            e.Set<Array>("vertices", List(vertices));
            m_Entities.Add(e);
            Object last = m_Layouts[m_Layouts.Count - 1];
            // The layout's array is rebuilt from the whole list on every Add, because an array
            // made earlier holds only the entities that existed then.
            last.Set<Array>("entities", List(m_Entities));
        }

        private Object Vertex(float x, float y)
        {
            Object v = m_Db.CreateObject();
            v.Set<float>("x", x);
            v.Set<float>("y", y);
            v.Set<float>("anchorx", 0);
            v.Set<float>("anchory", 0);
            return v;
        }

        private Array List(List<Object> items)
        {
            Array array = m_Db.CreateArray(new FieldType(PrimitiveType.PrimitiveTypeReference), items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                array.Set<Object>(i, items[i]);
            }
            return array;
        }

        // Saves the layouts where the game reads its layout data from and loads them into the screen factory.
        public void Load()
        {
            // The layouts that the layout data's own screens are built from.
            foreach (string id in new[] { "UI_TITLE", "UI_BACKGROUND", "UI_BACKGROUND_BUTTON", "UI_BUTTON", "UI_BUTTON_BACK", "UI_BUTTON_ROUNDED_SMALLTEXT", "UI_LEFT_AND_RIGHT_BUTTONS" })
            {
                // Adds an empty layout for each of these ids the test did not define.
                if (!m_Layouts.Exists(l => l.GetString("layoutId") == id))
                {
                    Layout(id);
                }
            }
            Object white = m_Db.CreateObject();
            white.Set("colorId", "WHITE");
            // 0xFFFFFFFF does not fit in an int, so unchecked stores it as -1, with the same bits:
            // opaque white in ARGB.
            white.Set<int>("argb", unchecked((int)0xFFFFFFFF));
            m_Db.GetRoot().Set<Array>("colors", List(new List<Object> { white }));
            m_Db.GetRoot().Set<Array>("layouts", List(m_Layouts));

            string name = "layouts" + s_Loads++ + ".xml.sb";
            string path = Path.Combine(AppContext.BaseDirectory, "screentest", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Stream file = File.Create(path))
            {
                Assert.True(m_Db.Save(file));
            }
            // If the factory does not load the file, the layout data must load it directly, and
            // that load must succeed.
            if (!LayoutLayerFactory.GetInstance().LoadLayoutData("/screentest/" + name))
            {
                Assert.True(LayoutData.GetInstance().Load("/screentest/" + name, "/published/fonts"));
            }
        }

        // The application's view and sound, as the intro made them at the start: the screens lay out in the view's size.
        public static Application View()
        {
            Application app = Application.GetApplication();
            // The device, view and sound are made only when there is no view yet, so this setup
            // runs once for each application.
            if (app.GetM3GView() == null)
            {
                GameDevice.Device();
                app.OnCreate();
                app.InitSound();
            }
            return app;
        }

        // After a test, the application's created flag goes back to how the other tests find a new process.
        public static void Close()
        {
            // Clears the private static "created" field on M3GApplication by name; renaming that
            // field breaks this.
            typeof(M3GApplication).GetField("created", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        }

        // Lets a layer run for a while, a frame at a time.
        public static void Run(LayerStack stack, int milliseconds)
        {
            // Frames are 50 ms each, so 3000 ms gives 60 updates. A duration that is not a
            // multiple of 50 rounds up to one more frame.
            for (int t = 0; t < milliseconds; t += 50)
            {
                stack.OnUpdate(new Timestep(50));
            }
        }

        // A tap on the middle of an entity, found by its path of sublayouts from the layout.
        public static void Tap(LayerStack stack, Layout layout, params string[] path)
        {
            Application app = Application.GetApplication();
            // The tap starts from the full view. Each name in the path narrows the rectangle to
            // that entity inside its parent's rectangle.
            FloatRectangle rect = new FloatRectangle(0, 0, app.GetM3GView().GetWidth(), app.GetM3GView().GetHeight());
            for (int i = 0; i < path.Length; i++)
            {
                rect = layout.GetEntityRect(path[i], rect.Left, rect.Top, rect.Width, rect.Height);
                if (i < path.Length - 1)
                {
                    // Only the names before the last must be sublayouts.
                    layout = layout.GetSubLayout(path[i]).GetLayout();
                }
            }
            int x = (int)(rect.Left + rect.Width / 2);
            int y = (int)(rect.Top + rect.Height / 2);
            // Press and release come at the same point from pointer 0, making a tap with no drag.
            stack.OnEvent(new PointerPressEvent(x, y, 0));
            stack.OnEvent(new PointerReleaseEvent(x, y, 0));
        }
    }
}
