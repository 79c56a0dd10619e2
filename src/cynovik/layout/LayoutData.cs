/*
 * Builds the UI layouts from a serialized layout database and serves them through one shared
 * instance. Load checks the database, reloads fonts and records named colors. It then registers
 * every file layout as an empty stub before filling any, so sublayout entries may point at layouts
 * later in the file. While filling, some layout names get entities built in code, some vertex x or
 * y values are shifted, and extra entities are appended. Three layouts are then assembled entirely
 * in code from loaded ones. Callers then look up layouts, colors and fonts, and ClearCachedStrings
 * marks every text entity's case transform dirty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using cynovik.serialization;
using Object = cynovik.serialization.Object;
using Array = cynovik.serialization.Array;

namespace cynovik.layout
{
    /// <summary>
    /// Holds layouts keyed by id, named colors with a fallback, and the font library. The
    /// constructor is private and the only instance is the static field at the end, so all callers
    /// share the dictionaries that Load fills.
    /// </summary>
    public class LayoutData
    {

        /// <summary>
        /// Maps a case-transform string by substring search, testing UPPERCASE, LOWERCASE,
        /// MIXEDCASE and NONE in that order, so a string containing two of the names takes the
        /// earlier one. A string matching none of them also gives None. Example: "MIXEDCASE" gives
        /// Mixedcase, and "TITLE" gives None.
        /// </summary>
        public CaseTransform GetCaseTransformFromString(String str)
        {
            if (str.IndexOf("UPPERCASE") != -1)
            {
                return CaseTransform.Uppercase;
            }
            else if (str.IndexOf("LOWERCASE") != -1)
            {
                return CaseTransform.Lowercase;
            }
            else if (str.IndexOf("MIXEDCASE") != -1)
            {
                return CaseTransform.Mixedcase;
            }
            else if (str.IndexOf("NONE") != -1)
            {
                return CaseTransform.None;
            }

            return CaseTransform.None;
        }

        /// <summary>
        /// Reads the horizontal part of a combined alignment string by substring search: HCENTER is
        /// tested before RIGHT, and anything else, including LEFT, stays LEFT. Example:
        /// "HCENTER|VCENTER" gives HCENTER and "RIGHT|BOTTOM" gives RIGHT. No vertical name
        /// contains HCENTER or RIGHT, so the vertical token never changes this result.
        /// </summary>
        public TextAlignment.HorizontalAlignment GetHorizontalAlignmentFromString(String str)
        {
            TextAlignment.HorizontalAlignment h = TextAlignment.HorizontalAlignment.LEFT;

            if (str.IndexOf("HCENTER") != -1)
            {
                h = TextAlignment.HorizontalAlignment.HCENTER;
            }
            else if (str.IndexOf("RIGHT") != -1)
            {
                h = TextAlignment.HorizontalAlignment.RIGHT;
            }

            return h;
        }
        /// <summary>
        /// Reads the vertical part of the same combined string, testing VCENTER, then BOTTOM, then
        /// BASELINE, and leaving TOP otherwise. Example: "RIGHT|BASELINE" gives BASELINE and
        /// "LEFT|TOP" gives TOP. No horizontal name contains VCENTER, BOTTOM or BASELINE, so the
        /// horizontal token never changes this result.
        /// </summary>
        public TextAlignment.VerticalAlignment GetVerticalAlignmentFromString(String str)
        {
            TextAlignment.VerticalAlignment v = TextAlignment.VerticalAlignment.TOP;
            if (str.IndexOf("VCENTER") != -1)
            {
                v = TextAlignment.VerticalAlignment.VCENTER;
            }
            else if (str.IndexOf("BOTTOM") != -1)
            {
                v = TextAlignment.VerticalAlignment.BOTTOM;
            }
            else if (str.IndexOf("BASELINE") != -1)
            {
                v = TextAlignment.VerticalAlignment.BASELINE;
            }

            return v;
        }

        /// <summary>
        /// Runs once, from the static initializer. The instance therefore starts with empty layout
        /// and color maps, an empty font library, and a default color of four 255 components, which
        /// is used for any color id that is not registered.
        /// </summary>
        private LayoutData()
        {
            m_DefaultColor = new Color(255, 255, 255, 255);
            m_LayoutsByID = new Dictionary<String, Layout>();
            m_ColorsByID = new Dictionary<String, Color>();
            m_FontLibrary = new FontLibrary();
        }
        /// <summary>
        /// Returns false only when the database reports itself invalid, and in that case nothing
        /// held so far is cleared. Otherwise it replaces all layouts, reloads fonts, adds or
        /// overwrites colors and returns true. A sublayout id that is not in the map makes the
        /// dictionary indexer throw KeyNotFoundException partway through, after the old layouts
        /// were already cleared.
        /// </summary>
        public bool Load(String layouDataFile, String fontDirectory)
        {
            Database sdb = new Database(layouDataFile);
            if (!sdb.IsValid())
                return false;

            //clear out all previous layouts
            m_LayoutsByID.Clear();
            // Colors are not cleared here, so ids from an earlier Load stay available unless the
            // new file redefines them.
            m_FontLibrary.Clear();

            Object root = sdb.GetRoot();
            // Fonts are loaded before colors and layouts. Text entities only store a font
            // description id, which is resolved later through GetFontDescription.
            m_FontLibrary.Load(root, fontDirectory);
            Array colors = root.GetArray("colors");
            if (colors.IsValid())
            {
                //parse the colors
                for (int i = 0; i < colors.Size(); i++)
                {
                    Object colorObj = colors.GetObject(i);
                    String colorId = colorObj.GetString("colorId");
                    // The stored int is cast to uint, which in the default unchecked context keeps
                    // its bits. A value with the top bit set, read back as a negative int,
                    // therefore yields the same 32-bit pattern. A later entry with the same
                    // colorId overwrites an earlier one.
                    uint argb = (uint)colorObj.GetInt("argb");
                    m_ColorsByID[colorId] = new Color(argb);
                }
            }

            Array layouts = root.GetArray("layouts");

            //first create the layout stubs
            for (int i = 0; i < layouts.Size(); i++)
            {
                // Pass one registers an empty Layout for every layoutId before any entity is read,
                // so a SUBLAYOUT entity can reference a layout that appears later in the array. If
                // two entries share an id, the later stub replaces the earlier one in the map.
                Object layoutObj = layouts.GetObject(i);
                String layoutName = layoutObj.GetString("layoutId");
                Layout l = new Layout();
                l.SetId(layoutName);
                m_LayoutsByID[layoutName] = l;
            }

            for (int i = 0; i < layouts.Size(); i++)
            {
                Object layoutObj = layouts.GetObject(i);
                String layoutName = layoutObj.GetString("layoutId");
                // Pass two fetches the stub by name. Entries with a duplicated id therefore both
                // append their entities to the single stub left in the map.
                Layout l = m_LayoutsByID[layoutName];
                Array entities = layoutObj.GetArray("entities");
                // entityVector is the layout's own list, so every Add below changes the registered
                // Layout directly.
                List<Entity> entityVector = l.GetEntities();

                // For this name and the next two, the entities are built here in code rather than
                // taken from the file's entity list.
                if (layoutName == "UI_STATS_ACHIEVEMENTS_ALL")
                {
                    // Lays out a 5 by 2 grid of 56 by 56 icons numbered 01 to 10. y takes 105 and
                    // 179, because 253 fails y < 240. x takes 8, 74, 140, 206 and 272, because 338
                    // fails x < 330. The steps of 66 and 74 leave gaps of 10 and 18 between icons.
                    int achFile = 1;
                    for (int y = 105; y < 240; y += 74)
                    {
                        for (int x = 8; x < 330; x += 66)
                        {
                            // Numbers below 10 get a leading zero: achFile 3 gives
                            // ICON_ACHIEVEMENTS_03 and ui_achievement_03.tif, and achFile 10 gives
                            // ICON_ACHIEVEMENTS_10 and ui_achievement_10.tif.
                            String entityId = "ICON_ACHIEVEMENTS_" + ((achFile < 10) ? "0" : "") + achFile;
                            String file = "stats_screens/ui_achievement_" + ((achFile < 10) ? "0" : "") + achFile + ".tif";
                            // Each icon's two vertices are its corners (x, y) and (x + 56, y +
                            // 56), both with zero anchors. For the first icon that is (8, 105) to
                            // (64, 161).
                            CreatAndAddStretch(
                                            entityVector,
                                            entityId,
                                            0,
                                            true,
                                            "DEFAULT_WHITE",
                                            file,
                                            "ALPHA",
                                            new Vertex(x, y, 0.0f, 0.0f),
                                            new Vertex(x + 56, y + 56, 0.0f, 0.0f)
                                        );
                            achFile++;
                        }
                    }
                }
                else if (layoutName == "UI_STATS_ACHIEVEMENTS_GRID")
                {
                    // All eight divider stretches here share the empty id, one color, one image
                    // and one blend mode, and differ only in their two vertices.
                    String entityId = "";
                    String color = "DEFAULT_WHITE";
                    String file = "stats_screens/ui_divider_small.tif";
                    String blendMode = "ALPHA";
                    // This first divider runs from x 0 to 65 and from y 10 to 11.
                    CreatAndAddStretch(
                                    entityVector,
                                    entityId,
                                    0,
                                    true,
                                    color,
                                    file,
                                    blendMode,
                                    new Vertex(0, 10, 0.0f, 0.5015674f),
                                    new Vertex(65, 11, 0.5010439f, 0.5015674f)
                                );

                    // The next two are one unit tall, at y 93 to 94 and y -72 to -71. Both of
                    // their vertices have x 0 and differ in their first anchor value, 0 versus 1.
                    CreatAndAddStretch(
                                    entityVector,
                                    entityId,
                                    0,
                                    true,
                                    color,
                                    file,
                                    blendMode,
                                    new Vertex(0, 93, 0.0f, 0.5015674f),
                                    new Vertex(0, 94, 1.0f, 0.5015674f)
                                );

                    CreatAndAddStretch(
                                    entityVector,
                                    entityId,
                                    0,
                                    true,
                                    color,
                                    file,
                                    blendMode,
                                    new Vertex(0, -72, 0.0f, 0.5015674f),
                                    new Vertex(0, -71, 1.0f, 0.5015674f)
                                );

                    // The remaining five are one unit wide and span y -71 to 93. They sit at x 65,
                    // -1, -67, -133 and -199, which are 66 apart.
                    CreatAndAddStretch(
                                    entityVector,
                                    entityId,
                                    0,
                                    true,
                                    color,
                                    file,
                                    blendMode,
                                    new Vertex(65, -71, 0.5010439f, 0.5015674f),
                                    new Vertex(66, 93, 0.5010439f, 0.5015674f)
                                );
                    CreatAndAddStretch(
                                    entityVector,
                                    entityId,
                                    0,
                                    true,
                                    color,
                                    file,
                                    blendMode,
                                    new Vertex(-1, -71, 0.5010439f, 0.5015674f),
                                    new Vertex(0, 93, 0.5010439f, 0.5015674f)
                                );
                    CreatAndAddStretch(
                                    entityVector,
                                    entityId,
                                    0,
                                    true,
                                    color,
                                    file,
                                    blendMode,
                                    new Vertex(-67, -71, 0.5010439f, 0.5015674f),
                                    new Vertex(-66, 93, 0.5010439f, 0.5015674f)
                                );
                    CreatAndAddStretch(
                                    entityVector,
                                    entityId,
                                    0,
                                    true,
                                    color,
                                    file,
                                    blendMode,
                                    new Vertex(-133, -71, 0.5010439f, 0.5015674f),
                                    new Vertex(-132, 93, 0.5010439f, 0.5015674f)
                                );
                    CreatAndAddStretch(
                                    entityVector,
                                    entityId,
                                    0,
                                    true,
                                    color,
                                    file,
                                    blendMode,
                                    new Vertex(-199, -71, 0.5010439f, 0.5015674f),
                                    new Vertex(-198, 93, 0.5010439f, 0.5015674f)
                                );

                }
                else if (layoutName == "UI_STATS_SELECTED")
                {
                    // Draws a square outline 61 units on a side with edges 2 units wide. The four
                    // stretches cover x 59 to 61, x 0 to 2, y 59 to 61 and y 0 to 2. The last two
                    // span only x 2 to 59, so no corner is covered twice.
                    String entityId = "";
                    String color = "DEFAULT_WHITE";
                    String file = "stats_screens/ui_divider_select.tif";
                    String blendMode = "ALPHA";

                    CreatAndAddStretch(
                                    entityVector,
                                    entityId,
                                    0,
                                    true,
                                    color,
                                    file,
                                    blendMode,
                                    new Vertex(59, 0, 0.0f, 0.0f),
                                    new Vertex(61, 61, 0.0f, 0.0f)
                                );

                    CreatAndAddStretch(
                                    entityVector,
                                    entityId,
                                    0,
                                    true,
                                    color,
                                    file,
                                    blendMode,
                                    new Vertex(0, 0, 0.0f, 0.0f),
                                    new Vertex(2, 61, 0.0f, 0.0f)
                                );
                    CreatAndAddStretch(
                                    entityVector,
                                    entityId,
                                    0,
                                    true,
                                    color,
                                    file,
                                    blendMode,
                                    new Vertex(2, 59, 0.0f, 0.0f),
                                    new Vertex(59, 61, 0.0f, 0.0f)
                                );
                    CreatAndAddStretch(
                                    entityVector,
                                    entityId,
                                    0,
                                    true,
                                    color,
                                    file,
                                    blendMode,
                                    new Vertex(2, 0, 0.0f, 0.0f),
                                    new Vertex(59, 2, 0.0f, 0.0f)
                                );
                }
                else
                {
                    //layoutName != "UI_STATS_ACHIEVEMENTS_ALL" && layoutName != "UI_STATS_ACHIEVEMENTS_GRID" && layoutName != "UI_STATS_SELECTED"

                    lock (l.entityLockObject)
                    {
                        // The lock on the layout's entityLockObject is held for the whole entity
                        // loop. Code that takes the same lock sees the list either before or after
                        // all file entities are added, never halfway.
                        for (int j = 0; j < entities.Size(); j++)
                        {
                            Object entityObj = entities.GetObject(j);
                            String type = entityObj.GetString("type");
                            String entityId = entityObj.GetString("entityName");
                            int userFlags = entityObj.GetInt("flags");
                            // isVisible defaults to true when absent. The same value later becomes
                            // both the default and the current visibility.
                            bool visible = entityObj.Get("isVisible", true);
                            // Unregistered color ids fall back to m_DefaultColor rather than
                            // failing. The color is applied further down only to entities derived
                            // from AbstractColoredEntity.
                            Color color = GetColorByID(entityObj.GetString("colorId"));

                            Entity e = null;
                            if (type == "IMAGE")
                            {
                                String image = entityObj.GetString("image");
                                String blendMode = entityObj.GetString("blendMode");
                                ImageRegion ir = new ImageRegion(image);
                                // Blend names other than ALPHA, ALPHA_ADD and ADD leave the
                                // region's blend mode as its constructor set it.
                                if (blendMode == "ALPHA") { ir.SetBlendMode((int)Entity.BlendMode.eBlendMode_Transparency); }
                                else if (blendMode == "ALPHA_ADD") { ir.SetBlendMode((int)Entity.BlendMode.eBlendMode_Transparency_Additive); }
                                else if (blendMode == "ADD") { ir.SetBlendMode((int)Entity.BlendMode.eBlendMode_Additive); }
                                // Width and height are read from the file for IMAGE only; STRETCH
                                // entities get no width or height here.
                                ir.SetWidth(entityObj.GetFloat("width"));
                                ir.SetHeight(entityObj.GetFloat("height"));
                                entityVector.Add(ir);
                                e = ir;
                            }
                            else if (type == "STRETCH")
                            {
                                String image = entityObj.GetString("image");
                                String blendMode = entityObj.GetString("blendMode");
                                StretchingImageRegion sir = new StretchingImageRegion(image);
                                if (blendMode == "ALPHA") { sir.SetBlendMode((int)Entity.BlendMode.eBlendMode_Transparency); }
                                else if (blendMode == "ALPHA_ADD") { sir.SetBlendMode((int)Entity.BlendMode.eBlendMode_Transparency_Additive); }
                                else if (blendMode == "ADD") { sir.SetBlendMode((int)Entity.BlendMode.eBlendMode_Additive); }
                                entityVector.Add(sir);
                                e = sir;

                                // In UI_BUTTON_LEFT_RIGHT_FILL the file's ids are replaced for two
                                // images. The middle image becomes MIDDLE_FRAME_0, and the
                                // left-angle image becomes MIDDLE_FRAME_ followed by its index
                                // minus 3, so an entity at j = 4 gets MIDDLE_FRAME_1. SetId runs
                                // after the type branches, so these are the ids the entities keep.
                                if (layoutName == "UI_BUTTON_LEFT_RIGHT_FILL" && image == "multiplayer/ui_button_rounded_middle.tif")
                                {
                                    entityId = "MIDDLE_FRAME_" + 0;
                                }

                                if (layoutName == "UI_BUTTON_LEFT_RIGHT_FILL" && image == "multiplayer/ui_button_rounded_angel_left.tif")
                                {
                                    entityId = "MIDDLE_FRAME_" + (j - 3);
                                }

                            }
                            else if (type == "SUBLAYOUT")
                            {
                                String layoutId = entityObj.GetString("layout");
                                // The referenced layout must be one of the stubs from pass one, or
                                // the indexer throws KeyNotFoundException. The stub object itself
                                // is passed, and pass two may still fill it after this point.
                                e = new SubLayout(m_LayoutsByID[layoutId]);
                                entityVector.Add(e);
                            }
                            else if (type == "HELPERPOINT")
                            {
                                // Helper points and fill rects take only id, flags, visibility and
                                // vertices from the file, plus the color when they derive from
                                // AbstractColoredEntity.
                                HelperPoint p = new HelperPoint();
                                entityVector.Add(p);
                                e = p;
                            }
                            else if (type == "FILLRECT")
                            {
                                FillRect r = new FillRect();
                                entityVector.Add(r);
                                e = r;
                            }
                            else if (type == "MUTABLETEXT" || type == "MUTABLEWRAPTEXT")
                            {
                                // MUTABLETEXT and MUTABLEWRAPTEXT build the same MutableText.
                                // Unlike TEXT, no string table id is read, and isScrolling
                                // defaults to false when absent.
                                MutableText text = new MutableText();
                                String fontDescId = entityObj.GetString("font");
                                String alignmentString = entityObj.GetString("align");
                                bool scroll = entityObj.Get("isScrolling", false);
                                text.SetScrolling(scroll);
                                // One align string feeds both axes; for example, "RIGHT|BOTTOM"
                                // gives RIGHT and BOTTOM.
                                text.SetAlignment(GetHorizontalAlignmentFromString(alignmentString), GetVerticalAlignmentFromString(alignmentString));
                                text.SetFontDescriptionId(fontDescId);
                                entityVector.Add(text);
                                e = text;
                            }
                            else if (type == "TEXT" || type == "WRAPTEXT")
                            {
                                ImmutableText text = new ImmutableText();
                                String fontDescId = entityObj.GetString("font");
                                String stringTableId = entityObj.GetString("stringId");
                                String alignmentString = entityObj.GetString("align");
                                bool scroll = entityObj.Get("isScrolling", false);

                                // For these three tutorial strings the entity id is replaced by
                                // the string id, so their ids equal their string ids whatever
                                // entityName holds.
                                if (stringTableId == "TUTORIAL_TILT_TO_STEER" || stringTableId == "TUTORIAL_PRESS_TO_BRAKE" || stringTableId == "TUTORIAL_SWIPE_UP_TO_NITRO")
                                {
                                    entityId = stringTableId;
                                }
                                text.SetScrolling(scroll);
                                text.SetAlignment(GetHorizontalAlignmentFromString(alignmentString), GetVerticalAlignmentFromString(alignmentString));
                                text.SetFontDescriptionId(fontDescId);
                                text.SetStringId(stringTableId);
                                entityVector.Add(text);
                                e = text;

                            }
                            else if (type == "HELPERRECT")
                            {
                                e = new HelperRect();
                                entityVector.Add(e);

                            }
                            else
                            {
                                // Unknown types are skipped before id, flags or vertices are
                                // applied, so they leave no entity in the layout.
                                continue;
                            }

                            AbstractColoredEntity ace = e as AbstractColoredEntity;
                            if (ace != null)
                            {
                                ace.SetColor(color);
                            }

                            AbstractText at = e as AbstractText;
                            if (at != null)
                            {
                                // Every text entity gets a case override from
                                // caseTransformOverride, and an unrecognized value gives None.
                                CaseTransform caseTransform = GetCaseTransformFromString(entityObj.GetString("caseTransformOverride"));
                                at.SetCaseTransformOverride(caseTransform);
                            }
                            // Identity and visibility are set after the type branches, so the ids
                            // replaced above take effect. Visibility is stored as both the default
                            // and the current state.
                            e.SetId(entityId);
                            e.SetUserFlags(userFlags);
                            e.SetVisibleDefault(visible);
                            e.SetVisible(visible);

                            // Vertices are appended in file order with k as their position. The
                            // UI_ABOUT adjustment below relies on k to tell the first vertex from
                            // the second.
                            Array vertices = entityObj.GetArray("vertices");
                            for (int k = 0; k < vertices.Size(); k++)
                            {
                                Object vertexObj = vertices.GetObject(k);
                                float x = vertexObj.GetFloat("x");
                                float y = vertexObj.GetFloat("y");
                                float anchorX = vertexObj.GetFloat("anchorx");
                                float anchorY = vertexObj.GetFloat("anchory");


                                // For the listed layouts, a vertex whose x lies within 239 to 242
                                // on either side is pushed 50 units further out. For example, -240
                                // becomes -290 and 241 becomes 291, while 238 is left as is.
                                if (layoutName == "UI_NOTIFICATION" || layoutName == "UI_CONFIRMATION" || layoutName == "UI_MULTIPLAYER" ||
                                   layoutName == "UI_MULTIPLAYER_HOST" || layoutName == "UI_MULTIPLAYER_JOIN" || layoutName == "UI_INFO" ||
                                   layoutName == "UI_OPTIONS_1" || layoutName == "UI_OPTIONS_2" || layoutName == "HUD_PAUSE_OPTIONS_2" ||
                                   layoutName == "HUD_PAUSE_OPTIONS_1" || layoutName == "UI_NOTIFICATION_CANCEL" || layoutName == "UI_USAGE" ||
                                   layoutName == "UI_EVENT_DETAILS" || layoutName == "UI_NOTIFICATION_OK" || layoutName == "UI_CONFIRMATION_SHOWROOM" ||
                                   layoutName == "UI_NOTIFICATION_FIRSTPLAY" || layoutName == "UI_OPTIONS_1_usermusic")
                                {
                                    //Small fix for screen edge pixes (not flush against screen sides).
                                    if (x <= -239 && x >= (-242))
                                    {
                                        x -= 50;
                                    }
                                    else if (x >= 239 && x <= 242)
                                    {
                                        x += 50;
                                    }

                                }
                                else if (layoutName == "UI_QUICKRACE" && (entityId.IndexOf("BG_BTN_") >= 0))
                                {
                                    // UI_QUICKRACE gets the same outward push of 50, but only for
                                    // entities whose id contains BG_BTN_, and over the wider band
                                    // of 234 to 246 on either side. For example, -236 becomes
                                    // -286.
                                    if (x <= -234 && x >= (-246))
                                    {
                                        x -= 50;
                                    }
                                    else if (x >= 234 && x <= 246)
                                    {
                                        x += 50;
                                    }
                                }
                                else if (layoutName == "UI_ABOUT" && entityId == "BG")
                                {
                                    // In UI_ABOUT, the BG entity's first vertex moves from x 0 to
                                    // -15 and its second from x 0 to 15, widening it by 30. Later
                                    // vertices and nonzero x values are untouched.
                                    if (k == 0 && x == 0)
                                    {
                                        x = -15;
                                    }
                                    else if (k == 1 && x == 0)
                                    {
                                        x = 15;
                                    }

                                }

                                // This and the following checks are separate ifs, not part of the
                                // chain above, so they apply regardless of which earlier branch
                                // ran. They compare floats for exact equality: EVENT_NAME's edges
                                // at exactly -34 and 108 each move 3 outward, to -37 and 111.
                                if (layoutName == "UI_BUTTON_MARKER_EVENT_LARGE" && entityId == "EVENT_NAME")
                                {
                                    if (x == -34)
                                    {
                                        x -= 3;
                                    }
                                    else if (x == 108)
                                    {
                                        x += 3;
                                    }
                                }

                                //Release Patch - Layout Changes
                                if (layoutName == "UI_TICKER")
                                {
                                    // In UI_TICKER, BG_LINE and BG vertices at y 15 move to 17.
                                    // The next check moves TXT_TICKER vertices at y 14 to 16,
                                    // shifting text and backgrounds by the same 2.
                                    if (entityId == "BG_LINE" || entityId == "BG")
                                    {
                                        if (y == 15)
                                        {
                                            y += 2;
                                        }
                                    }
                                }
                                if (layoutName == "UI_TICKER" && entityId == "TXT_TICKER" && y == 14)
                                {
                                    y += 2;
                                }

                                //Release Patch - Locale fixes
                                if (layoutName == "UI_MAIN_MENU" && entityId == "BUY_NOW" && x == -73)
                                {
                                    // Only an x of exactly -73 matches; the BUY_NOW vertex then
                                    // moves 70 units to -3.
                                    x = -3;
                                }

                                if (layoutName == "UI_UPSELL" && entityId == "BUY_NOW" && x == -182)
                                {
                                    // Here BUY_NOW moves by the same 70 units in the other
                                    // direction, from -182 to -252.
                                    x = -252;
                                }

                                // Only the adjusted values are stored; the file's original
                                // coordinates are kept nowhere.
                                e.GetVertices().Add(new Vertex(x, y, anchorX, anchorY));
                            }
                        }
                    }
                }


                //Some elements are missing in our conversion so we are creating our own.
                if (layoutName == "UI_RADIAL_BUTTON")
                {

                    // These appends run after the branches above and outside the entity lock, so
                    // the two icons follow the file's entities. Both share the vertex (-2, -1) and
                    // flag value 1, and because v2 is null each gets a single vertex.
                    CreateAndAddImage(
                        entityVector,
                        "ICON_LEADERBOARD",
                        1,
                        true,
                        "DEFAULT_WHITE",
                        "main_menu/icon_radial_leaderboard.tif",
                        "ALPHA",
                        64,
                        64,
                        new Vertex(-2, -1, 0f, 0f),
                        null
                        );

                    CreateAndAddImage(
                        entityVector,
                        "ICON_ACHIEVEMENTS",
                        1,
                        true,
                        "DEFAULT_WHITE",
                        "main_menu/icon_radial_achievements.tif",
                        "ALPHA",
                        64,
                        64,
                        new Vertex(-2, -1, 0f, 0f),
                        null
                        );
                }
                else if(layoutName == "UI_BUTTON")
                {

                    // UI_BUTTON gains 32 by 32 left and right arrow images, placed at (6, 10) and
                    // (12, 10). Each has one vertex and flag value 1.
                    CreateAndAddImage(
                        entityVector,
                        "ICON_ARROW_LEFT",
                        1,
                        true,
                        "DEFAULT_WHITE",
                        "main_menu/icon_left_arrow.tif",
                        "ALPHA",
                        32,
                        32,
                        new Vertex(6, 10, 0f, 0f),
                        null
                        );

                    CreateAndAddImage(
                        entityVector,
                        "ICON_ARROW_RIGHT",
                        1,
                        true,
                        "DEFAULT_WHITE",
                        "main_menu/icon_right_arrow.tif",
                        "ALPHA",
                        32,
                        32,
                        new Vertex(12, 10, 0f, 0f),
                        null
                        );
                }

                //Release Patch - Achievement Name
                if (layoutName == "UI_STATS_ACHIEVEMENTS_PAGE1" || layoutName == "UI_RESULTS_ACHIEVEMENTS_PAGE1")
                {
                    // Page 1 of the stats and results achievements gets one extra text,
                    // ACHIEVEMENT_SCORE_FIELD. It is aligned RIGHT|BOTTOM, uses case NONE and has
                    // a single vertex at (-5, -87).
                    CreatAndAddMutableWrapText(
                                            entityVector,
                                            "ACHIEVEMENT_SCORE_FIELD",
                                            1, //userFlags
                                            true, //isVisible
                                            "DEFAULT_WHITE", //color id
                                            "FONT_MEDIUM_ITALIC_WHITE",
                                            "RIGHT|BOTTOM",
                                            false,
                                            "NONE",
                                            new Vertex(-5, -87, 1f, 0.5015674f),
                                            null
                                        );

                }
                //Release Patch - Tiny Title Fix
                if (layoutName == "UI_TITLE")
                {
                    // UI_TITLE gets the text UI_TITLE_SUPER_SMALL with flags 0, added with both
                    // its default and current visibility false.
                    CreatAndAddMutableWrapText(
                                            entityVector,
                                            "UI_TITLE_SUPER_SMALL",
                                            0, //userFlags
                                            false, //isVisible
                                            "DEFAULT_WHITE", //color id
                                            "FONT_LOCALIZATION_XSMALL_WHITE",
                                            "RIGHT|BASELINE",
                                            false,
                                            "NONE",
                                            new Vertex(-10, 33, 1f, 0f),
                                            null
                                        );

                }
            }


            /*new leaderbaord screen layout*/
            String layoutName1 = "UI_LEADERBOARD_SELECT";
            // Layouts built in code are registered after the file pass, so they replace any file
            // layout with the same id in the map. Each sublayout they reference must already be in
            // the map, or the helper throws KeyNotFoundException.
            Layout l1 = new Layout();
            l1.SetId(layoutName1);
            m_LayoutsByID[layoutName1] = l1;
            List<Entity> entityVector1 = l1.GetEntities();

            // Entities are added under the new layout's lock in this list order: title,
            // background, two button backgrounds, the two buttons, and the back button.
            lock (l1.entityLockObject)
            {
                CreatAndAddSublayout(
                                    entityVector1,
                                    "UI_TITLE",
                                    0,
                                    true,
                                    "",
                                    "UI_TITLE",
                                    new Vertex(221, 0, 0.0f, 0.0f),
                                    new Vertex(0, 0, 1.0f, 1.0f)
                                );

                CreatAndAddSublayout(
                                    entityVector1,
                                    "BG",
                                    0,
                                    true,
                                    "",
                                    "UI_BACKGROUND",
                                    new Vertex(0, -40, 0.0f, 0.5015674f),
                                    new Vertex(0, 55, 1.0f, 0.5015674f)
                                );

                CreatAndAddSublayout(
                                    entityVector1,
                                    "BG_BTN_1",
                                    0,
                                    true,
                                    "",
                                    "UI_BACKGROUND_BUTTON",
                                    new Vertex(-285, 10, 0.5010439f, 0.5015674f),
                                    new Vertex(285, 41, 0.5010439f, 0.5015674f)
                                );

                CreatAndAddSublayout(
                                     entityVector1,
                                    "BG_BTN_2",
                                    0,
                                    true,
                                    "",
                                    "UI_BACKGROUND_BUTTON",
                                    new Vertex(-285, -29, 0.5010439f, 0.5015674f),
                                    new Vertex(285, 2, 0.5010439f, 0.5015674f)
                                );

                // BTN_MONEY and BTN_STARS start at the same y as BG_BTN_1 and BG_BTN_2, at 10 and
                // -29. Their x ranges are 10 apart.
                CreatAndAddSublayout(
                                    entityVector1,
                                    "BTN_MONEY",
                                    0,
                                    true,
                                    "",
                                    "UI_BUTTON_ROUNDED_SMALLTEXT",
                                    new Vertex(-142, 10, 0.5010439f, 0.5015674f),
                                    new Vertex(118, 50, 0.5010439f, 0.5015674f)
                                );

                CreatAndAddSublayout(
                                    entityVector1,
                                    "BTN_STARS",
                                    0,
                                    true,
                                    "",
                                    "UI_BUTTON_ROUNDED_SMALLTEXT",
                                    new Vertex(-132, -29, 0.5010439f, 0.5015674f),
                                    new Vertex(128, 11, 0.5010439f, 0.5015674f)
                                );

                CreatAndAddSublayout(
                                    entityVector1,
                                    "UI_BUTTON_BACK",
                                    0,
                                    true,
                                    "",
                                    "UI_BUTTON_BACK",
                                    new Vertex(0, 0, 0.0f, 0.0f),
                                    new Vertex(-368, 0, 1.0f, 1.0f)
                                );

            }

            // UI_LEFT_AND_RIGHT_BUTTONS is built before UI_LEADERBOARD because that layout embeds
            // it, and the id is looked up when the sublayout is created. It needs UI_BUTTON to be
            // in the map already.
            String layoutName11 = "UI_LEFT_AND_RIGHT_BUTTONS";
            Layout l11 = new Layout();
            l11.SetId(layoutName11);
            m_LayoutsByID[layoutName11] = l11;
            List<Entity> entityVector11 = l11.GetEntities();

            lock (l11.entityLockObject)
            {
                // A separator line is followed by two arrow buttons that reuse UI_BUTTON. The
                // buttons span x -116 to -63 and -61 to -8, each 53 wide with a gap of 2 between
                // them.
                CreatAndAddStretch(
                     entityVector11,
                    "LINE",
                    0,
                    true,
                    "DEFAULT_WHITE",
                    "main_menu/main_seperator3.tif",
                    "ALPHA",
                    new Vertex(-148, -1, 1.0f, 0.9058824f),
                    new Vertex(0, -4, 1.0f, 0.9058824f)
                 );

                CreatAndAddSublayout(
                    entityVector11,
                    "BTN_ARROW_LEFT",
                    0,
                    true,
                    "",
                    "UI_BUTTON",
                    new Vertex(-116, -27, 1.0f, 0.9058824f),
                    new Vertex(-63, 27, 1.0f, 0.9058824f)
                );

                CreatAndAddSublayout(
                     entityVector11,
                    "BTN_ARROW_RIGHT",
                    0,
                    true,
                    "",
                    "UI_BUTTON",
                    new Vertex(-61, -27, 1.0f, 0.9058824f),
                    new Vertex(-8, 27, 1.0f, 0.9058824f)
                 );
            }



            /*new leaderbaord screen layout*/
            String layoutName2 = "UI_LEADERBOARD";
            // UI_LEADERBOARD combines a background, the back button, the title, the arrow-buttons
            // layout built above, ten rows of three text columns and a hidden popup.
            Layout l2 = new Layout();
            l2.SetId(layoutName2);
            m_LayoutsByID[layoutName2] = l2;
            List<Entity> entityVector2 = l2.GetEntities();

            lock (l2.entityLockObject)
            {
                CreatAndAddSublayout(
                                    entityVector2,
                                    "BG",
                                    0,
                                    true,
                                    "",
                                    "UI_BACKGROUND",
                                    new Vertex(0, 55, 0.0f, 0.0f),
                                    new Vertex(0, -58, 1.0f, 1.0f)
                                );

                CreatAndAddSublayout(
                                    entityVector2,
                                    "UI_BUTTON_BACK",
                                    0,
                                    true,
                                    "",
                                    "UI_BUTTON_BACK",
                                    new Vertex(0, 0, 0.0f, 0.0f),
                                    new Vertex(-368, 0, 1.0f, 1.0f)
                                );

                CreatAndAddSublayout(
                                     entityVector2,
                                    "UI_TITLE",
                                    0,
                                    true,
                                    "",
                                    "UI_TITLE",
                                    new Vertex(225, 0, 0.0f, 0.0f),
                                    new Vertex(0, 0, 1.0f, 1.0f)
                                );

                CreatAndAddSublayout(
                                    entityVector2,
                                    "UI_LEFT_AND_RIGHT_BUTTONS",
                                    0,
                                    true,
                                    "",
                                    "UI_LEFT_AND_RIGHT_BUTTONS",
                                    new Vertex(327, 0, 0.0f, 0.0f),
                                    new Vertex(0, 0, 1.0f, 1.0f)
                                );

                // i and y advance together. y runs 60, 80 and so on up to 240, and reaching 260
                // stops the loop, giving rows i = 1 to 10. For i = 3 and y = 100, BG_LINE_3 spans
                // y 100 to 118 and its texts span y 102 to 117.
                for (int i = 1, y = 60; y < 260; i++, y += 20)
                {
                    CreatAndAddSublayout(
                                         entityVector2,
                                         "BG_LINE_" + i,
                                        0,
                                        true,
                                        "",
                                        "UI_BACKGROUND_BUTTON",
                                        new Vertex(-285, y, 0.5010439f, 0.0f),
                                        new Vertex(285, y + 18, 0.5010439f, 0.0f)
                                    );

                    // Column 1 spans x -230 to -200 and column 2 spans x -200 to 50, both
                    // LEFT|TOP; column 3 spans x 60 to 240 with RIGHT|TOP. All three use MIXEDCASE
                    // and UI_GREY1, which falls back to the default color if no such id was
                    // loaded.
                    CreatAndAddMutableWrapText(
                                            entityVector2,
                                            "BG_TEXT_" + i + "_1",
                                            0, //userFlags
                                            true, //isVisible
                                            "UI_GREY1", //color id
                                            "FONT_XSMALL_WHITE",
                                            "LEFT|TOP",
                                            false,
                                            "MIXEDCASE",
                                            new Vertex(-230, y + 2, 0.5010439f, 0f),
                                            new Vertex(-200, y + 18 - 1, 0.5010439f, 0f)
                                        );

                    CreatAndAddMutableWrapText(
                                            entityVector2,
                                            "BG_TEXT_" + i + "_2",
                                            0, //userFlags
                                            true, //isVisible
                                            "UI_GREY1", //color id
                                            "FONT_XSMALL_WHITE",
                                            "LEFT|TOP",
                                            false,
                                            "MIXEDCASE",
                                            new Vertex(-200, y + 2, 0.5010439f, 0f),
                                            new Vertex(50, y + 18 - 1, 0.5010439f, 0f)
                                        );

                    CreatAndAddMutableWrapText(
                                            entityVector2,
                                            "BG_TEXT_" + i + "_3",
                                            0, //userFlags
                                            true, //isVisible
                                            "UI_GREY1", //color id
                                            "FONT_XSMALL_WHITE",
                                            "RIGHT|TOP",
                                            false,
                                            "MIXEDCASE",
                                            new Vertex(60, y + 2, 0.5010439f, 0),
                                            new Vertex(240, y + 18 - 1, 0.5010439f, 0f)
                                        );
                }

                // The popup background and the message start hidden. The message box is inset from
                // its background by 35 on each side horizontally and by 2 vertically.
                CreatAndAddSublayout(
                                        entityVector2,
                                        "POPUP_MSG_BG",
                                        0,
                                        false,
                                        "",
                                        "UI_BACKGROUND_BUTTON",
                                        new Vertex(-285, 110, 0.5f, 0),
                                        new Vertex(285, 210, 0.5f, 0)
                                    );

                CreatAndAddMutableWrapText(
                                        entityVector2,
                                        "POPUP_MSG",
                                        0, //userFlags
                                        false, //isVisible
                                        "UI_GREY1", //color id
                                        "FONT_SMALL_ITALIC_WHITE",
                                        "HCENTER|VCENTER",
                                        false,
                                        "MIXEDCASE",
                                        new Vertex(-250, 112, 0.5f, 0),
                                        new Vertex(250, 208, 0.5f, 0)
                                    );

            }


            // A missing layout id anywhere above throws an exception instead of reaching this
            // return.
            return true;
        }
        /// <summary>
        /// Creates an ImageRegion with the given blend name, size, color, id, flags and visibility,
        /// appends it to entityVector, then adds v1 and, when it is not null, v2. Blend names other
        /// than the three known ones leave the constructor's mode.
        /// </summary>
        private void CreateAndAddImage(List<Entity> entityVector, String entityId,
        int userFlags, bool isVisible, String ColorId, String image, String blendMode,
            float width, float height, Vertex v1, Vertex v2)
        {
            Color color = GetColorByID(ColorId);

            ImageRegion ir = new ImageRegion(image);

            if (blendMode == "ALPHA")
                ir.SetBlendMode((int)Entity.BlendMode.eBlendMode_Transparency);
            else if (blendMode == "ALPHA_ADD")
                ir.SetBlendMode((int)Entity.BlendMode.eBlendMode_Transparency_Additive);
            else if (blendMode == "ADD")
                ir.SetBlendMode((int)Entity.BlendMode.eBlendMode_Additive);

            ir.SetWidth(width);
            ir.SetHeight(height);
            entityVector.Add(ir);
            Entity e = ir;
            AbstractColoredEntity ace = e as AbstractColoredEntity;
            if (ace != null)
                ace.SetColor(color);

            e.SetId(entityId);
            e.SetUserFlags(userFlags);
            e.SetVisibleDefault(isVisible);
            e.SetVisible(isVisible);

            e.GetVertices().Add(v1);

            if (v2 != null)
            {
                e.GetVertices().Add(v2);
            }

        }
        /// <summary>
        /// Wraps a layout already registered under referencedLayoutId as a SubLayout entity; an
        /// unregistered id makes the indexer throw KeyNotFoundException. It then sets id, flags and
        /// visibility and adds one or two vertices.
        /// </summary>
        private void CreatAndAddSublayout(List<Entity> entityVector, String entityId,
        int userFlags, bool isVisible, String ColorId, String referencedLayoutId, Vertex v1, Vertex v2)
        {
            Color color = GetColorByID(ColorId);

            Entity e = new SubLayout(m_LayoutsByID[referencedLayoutId]);
            entityVector.Add(e);

            e.SetId(entityId);
            e.SetUserFlags(userFlags);
            e.SetVisibleDefault(isVisible);
            e.SetVisible(isVisible);

            e.GetVertices().Add(v1);

            if (v2 != null)
            {
                e.GetVertices().Add(v2);
            }

        }
        /// <summary>
        /// Builds a MutableText the same way the MUTABLETEXT file type does, plus a case override
        /// parsed from caseTransform. It then appends the text with id, flags, visibility and one
        /// or two vertices. Example: "HCENTER|VCENTER" with "MIXEDCASE" gives centering on both
        /// axes and Mixedcase.
        /// </summary>
        private void CreatAndAddMutableWrapText(List<Entity> entityVector, String entityId,
        int userFlags, bool isVisible, String ColorId,
            String fontDescId, String alignmentString, bool scroll, String caseTransform, Vertex v1, Vertex v2)
        {
            Color color = GetColorByID(ColorId);

            MutableText text = new MutableText();

            text.SetScrolling(scroll);
            text.SetAlignment(GetHorizontalAlignmentFromString(alignmentString), GetVerticalAlignmentFromString(alignmentString));
            text.SetFontDescriptionId(fontDescId);
            entityVector.Add(text);
            Entity e = text;

            AbstractColoredEntity ace = e as AbstractColoredEntity;
            if (ace != null)
                ace.SetColor(color);

            AbstractText at = e as AbstractText;
            if (at != null)
            {
                CaseTransform ctrans = GetCaseTransformFromString(caseTransform);
                at.SetCaseTransformOverride(ctrans);
            }
            e.SetId(entityId);
            e.SetUserFlags(userFlags);
            e.SetVisibleDefault(isVisible);
            e.SetVisible(isVisible);

            e.GetVertices().Add(v1);

            if (v2 != null)
            {
                e.GetVertices().Add(v2);
            }

        }

        /// <summary>
        /// Works like CreateAndAddImage for a StretchingImageRegion, with the same blend-name
        /// mapping and color handling but no width or height. Every caller in this class passes two
        /// vertices.
        /// </summary>
        private void CreatAndAddStretch(List<Entity> entityVector, String entityId,
        int userFlags, bool isVisible, String ColorId, String image, String blendMode, Vertex v1, Vertex v2)
        {
            Color color = GetColorByID(ColorId);

            StretchingImageRegion sir = new StretchingImageRegion(image);

            if (blendMode == "ALPHA")
                sir.SetBlendMode((int)Entity.BlendMode.eBlendMode_Transparency);
            else if (blendMode == "ALPHA_ADD")
                sir.SetBlendMode((int)Entity.BlendMode.eBlendMode_Transparency_Additive);
            else if (blendMode == "ADD")
                sir.SetBlendMode((int)Entity.BlendMode.eBlendMode_Additive);

            entityVector.Add(sir);
            Entity e = sir;

            AbstractColoredEntity ace = e as AbstractColoredEntity;
            if (ace != null)
                ace.SetColor(color);

            e.SetId(entityId);
            e.SetUserFlags(userFlags);
            e.SetVisibleDefault(isVisible);
            e.SetVisible(isVisible);

            e.GetVertices().Add(v1);
            if (v2 != null)
            {
                e.GetVertices().Add(v2);
            }

        }

        /// <summary>
        /// Appends a HelperRect with id, flags and visibility set and one or two vertices; no color
        /// is applied to it.
        /// </summary>
        private void CreatAndAddHelperRect(List<Entity> entityVector, String entityId,
        int userFlags, bool isVisible, String ColorId, Vertex v1, Vertex v2)
        {
            Color color = GetColorByID(ColorId);

            Entity e = new HelperRect();
            entityVector.Add(e);

            e.SetId(entityId);
            e.SetUserFlags(userFlags);
            e.SetVisibleDefault(isVisible);
            e.SetVisible(isVisible);

            e.GetVertices().Add(v1);
            if (v2 != null)
            {
                e.GetVertices().Add(v2);
            }

        }

        /// <summary>
        /// Returns the registered Layout, whether filled from the file or built in code. An id not
        /// in the map makes the indexer throw KeyNotFoundException rather than return null.
        /// </summary>
        public Layout GetLayout(String layoutID)
        {
            return m_LayoutsByID[layoutID];
        }

        /// <summary>
        /// Returns the single instance created by the static initializer; its maps stay empty until
        /// Load succeeds on it.
        /// </summary>
        public static LayoutData GetInstance()
        {
            return LayoutData.instance;
        }

        /// <summary>
        /// Delegates to the font library that Load fills from the database root.
        /// </summary>
        public FontDescription GetFontDescription(String id)
        {
            return m_FontLibrary.GetFontDescripton(id);
        }

        /// <summary>
        /// ContainsKey guards the lookup, so unknown ids return m_DefaultColor instead of throwing.
        /// A null id still makes the dictionary throw ArgumentNullException.
        /// </summary>
        public Color GetColorByID(String id)
        {
            if (m_ColorsByID.ContainsKey(id))
            {
                return m_ColorsByID[id];
            }
            else
            {
                return m_DefaultColor;
            }
        }




        /// <summary>
        /// Walks every layout in the map and, under that layout's lock, marks each text entity's
        /// case transform dirty. Nested sublayouts are not followed, but each target layout is in
        /// the map itself and is reached directly.
        /// </summary>
        public void ClearCachedStrings()
        {
            foreach(KeyValuePair<String, Layout> pair in m_LayoutsByID)
            {
                Layout layout = pair.Value;
                if (layout != null)
                {
                    List<Entity> ev = layout.GetEntities();
                    lock (layout.entityLockObject)
                    {
                        for (int i = 0; i < ev.Count; i++)
                        {
                            AbstractText text = ev[i] as AbstractText;
                            if (text != null)
                            {
                                text.SetCaseTransformDirty();
                            }
                        }
                    }
                }

            }


        }


        /// <summary>
        /// Returned by GetColorByID for any unregistered id.
        /// </summary>
        private Color m_DefaultColor;
        /// <summary>
        /// Keyed by layout id; Load clears and refills it, and it holds both file layouts and
        /// code-built layouts.
        /// </summary>
        private Dictionary<String, Layout> m_LayoutsByID;
        /// <summary>
        /// Load fills this map but never clears it, so colors from earlier loads persist unless a
        /// later file overwrites them.
        /// </summary>
        private Dictionary<String, Color> m_ColorsByID;
        private FontLibrary m_FontLibrary;

        /// <summary>
        /// Created during type initialization; GetInstance returns it and nothing reassigns it.
        /// </summary>
        private static LayoutData instance = new LayoutData();

    }
}
