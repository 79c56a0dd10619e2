/*
 * Checks that layout data written to disk is read back and placed correctly. The helpers build
 * vertex, entity and array objects in a serialization Database. The test fills the root with a
 * colour table and layouts, saves it to a file and loads it through LayoutData while the game's
 * content manager is swapped for one that returns empty fonts. It then checks the rectangles
 * computed from anchors and offsets on two boxes, that a duplicated layout moves on its own, and
 * that colour and blend mode resolve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using cynovik;
using cynovik.layout;
using cynovik.serialization;
using cynovik.serialization.serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using Array = cynovik.serialization.Array;
using Object = cynovik.serialization.Object;
using Path = System.IO.Path;
using PrimitiveType = cynovik.serialization.serialization.PrimitiveType;

namespace Tests.App
{
    public class LayoutTests
    {
        // Hands out an empty sprite font for every font the layout data asks for (there is no graphics device here).
        private class FontContent : ContentManager
        {
            public FontContent() : base(new GameServiceContainer(), "Content") { }

            public override T Load<T>(string assetName)
            {
                if (typeof(T) != typeof(SpriteFont))
                {
                    return base.Load<T>(assetName);
                }
                // The font has no texture, no glyphs and no default character, with a line spacing
                // of 20 and a spacing of 0.
                object font = new SpriteFont(null, new List<Microsoft.Xna.Framework.Rectangle>(), new List<Microsoft.Xna.Framework.Rectangle>(),
                    new List<char>(), 20, 0, new List<Vector3>(), null);
                return (T)font;
            }
        }

        /// <summary>
        /// Builds one corner point: x and y are a pixel offset, and anchorx and anchory pick the
        /// point of the enclosing box the offset starts from, as fractions of its width and height.
        /// </summary>
        private static Object Vertex(Database db, float x, float y, float anchorX, float anchorY)
        {
            Object v = db.CreateObject();
            v.Set<float>("x", x);
            v.Set<float>("y", y);
            v.Set<float>("anchorx", anchorX);
            v.Set<float>("anchory", anchorY);
            return v;
        }

        /// <summary>
        /// Builds an entity of the given type and name with the colour HUD_RED, a fixed image, the
        /// ALPHA_ADD blend mode and a 50 by 30 size. The array is created empty, so each vertex is
        /// placed after growing it by one slot.
        /// </summary>
        private static Object Entity(Database db, string type, string name, params Object[] vertices)
        {
            Object e = db.CreateObject();
            e.Set("type", type);
            e.Set("entityName", name);
            e.Set("colorId", "HUD_RED");
            e.Set("image", "hud/back.tif");
            e.Set("blendMode", "ALPHA_ADD");
            e.Set<float>("width", 50);
            e.Set<float>("height", 30);
            Array list = db.CreateArray(new FieldType(PrimitiveType.PrimitiveTypeReference), 0);
            foreach (Object v in vertices)
            {
                list.Resize(list.Size() + 1);
                list.Set<Object>(list.Size() - 1, v);
            }
            e.Set<Array>("vertices", list);
            return e;
        }

        private static Array ArrayOf(Database db, params Object[] objects)
        {
            Array list = db.CreateArray(new FieldType(PrimitiveType.PrimitiveTypeReference), 0);
            foreach (Object o in objects)
            {
                list.Resize(list.Size() + 1);
                list.Set<Object>(list.Size() - 1, o);
            }
            return list;
        }

        [Fact]
        public void LayoutReadFromLayoutDataPlacesItsEntitiesByTheirAnchorsAndOffsets()
        {
            Database db = new Database();
            Object red = db.CreateObject();
            red.Set("colorId", "HUD_RED");
            // The ARGB word 0xFFFF0000 exceeds int.MaxValue, so it is cast unchecked; its red byte
            // is the 255 checked at the end.
            red.Set<int>("argb", unchecked((int)0xFFFF0000));
            Object layout = db.CreateObject();
            layout.Set("layoutId", "HUD_TEST");
            layout.Set<Array>("entities", ArrayOf(db,
                Entity(db, "IMAGE", "BACK", Vertex(db, 10, -40, 0.0f, 1.0f)),
                Entity(db, "HELPERRECT", "AREA", Vertex(db, -100, 20, 0.5f, 0.0f), Vertex(db, 100, 60, 0.5f, 0.0f))));
            // The layouts that the layout data's own screens are built from.
            List<Object> layouts = new List<Object> { layout };
            foreach (string id in new[] { "UI_TITLE", "UI_BACKGROUND", "UI_BACKGROUND_BUTTON", "UI_BUTTON", "UI_BUTTON_BACK", "UI_BUTTON_ROUNDED_SMALLTEXT", "UI_LEFT_AND_RIGHT_BUTTONS" })
            {
                Object empty = db.CreateObject();
                empty.Set("layoutId", id);
                layouts.Add(empty);
            }
            db.GetRoot().Set<Array>("colors", ArrayOf(db, red));
            db.GetRoot().Set<Array>("layouts", ArrayOf(db, layouts.ToArray()));

            string dir = Path.Combine(AppContext.BaseDirectory, "layouttest");
            Directory.CreateDirectory(dir);
            // The using block closes the file before LayoutData opens it.
            using (FileStream file = File.Create(Path.Combine(dir, "layouts.sb")))
            {
                Assert.True(db.Save(file));
            }
            VFS.GetVFS().Mount(new WP7_FileSystem(), "", "/");
            ContentManager content = tallavo.SYDARO.content;
            // The finally block puts the game's content manager back even if Load throws.
            tallavo.SYDARO.content = new FontContent();
            LayoutData data = LayoutData.GetInstance();
            try
            {
                Assert.True(data.Load("/layouttest/layouts.sb", "/fonts"));
            }
            finally
            {
                tallavo.SYDARO.content = content;
            }
            Layout hud = data.GetLayout("HUD_TEST");

            // Anchored to the bottom left of a 480x320 screen, 10 right and 40 up.
            FloatRectangle back = hud.GetEntityRect("BACK", 0, 0, 480, 320);
            // Anchor (0, 1) gives the point (0, 320). Adding the offset (10, -40) gives (10, 280),
            // and the size is the entity's 50 by 30.
            Assert.Equal(new FloatRectangle(10, 280, 50, 30), back);
            // Two corners anchored to the top centre.
            FloatRectangle area = hud.GetEntityRect("AREA", 0, 0, 480, 320);
            // Anchor (0.5, 0) gives (240, 0), so the corners land at (140, 20) and (340, 60), and
            // the rectangle spans 200 by 40.
            Assert.Equal(new FloatRectangle(140, 20, 200, 40), area);
            // The same rules on a layout placed at (100, 50) in a 200x100 box.
            Assert.Equal(new FloatRectangle(110, 110, 50, 30), hud.GetEntityRect("BACK", 100, 50, 200, 100));
            // A copy (as a list makes its items) slides on its own.
            Layout copy = hud.Duplicate();
            copy.GetEntity("AREA").SetAnchorOffset(0.5f, 0.0f);
            // An anchor offset of 0.5 moves the rectangle by half the 480 width, 240, so x goes
            // from 140 to 380.
            Assert.Equal(new FloatRectangle(380, 20, 200, 40), copy.GetEntityRect("AREA", 0, 0, 480, 320));
            // The original layout's rectangle is unchanged, so the copy's entities are not shared
            // with it.
            Assert.Equal(area, hud.GetEntityRect("AREA", 0, 0, 480, 320));

            // The colour comes from looking up HUD_RED in the colours table, and the blend mode
            // name is read back as a number.
            ImageRegion image = hud.GetImageRegion("BACK");
            Assert.Equal(255, image.GetColor().GetRed());
            Assert.Equal(0, image.GetColor().GetGreen());
            Assert.Equal(65, image.GetBlendMode());
        }
    }
}
