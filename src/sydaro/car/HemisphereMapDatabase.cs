/*
 * Loads environment-map textures for the front end and showroom car views, with one texture for
 * cop cars and one for racer cars in each view. Each getter picks a path by the cop flag, using
 * index 0 for cop and 1 for racer. The texture is then loaded through LoadTexture on every call,
 * and nothing is kept between calls.
 */
using System;
using microedition.m3g;

namespace sydaro.car
{

public class HemisphereMapDatabase
{
    // Textures needed for the front end view.
    private static string[] s_FrontEndFilePaths =
    {
        "/published/textures/envmaps/texture_frontend_cop.m3g",
        "/published/textures/envmaps/texture_frontend_racer.m3g"
    };

    // Textures needed for the showroom view.
    private static string[] s_ShowroomFilePaths =
    {
        "/published/textures/envmaps/texture_showroom_cop.m3g",
        "/published/textures/envmaps/texture_showroom_racer.m3g"
    };

    private const int CareerTypeCount = 2;

    public static Texture2D GetFrontEndTexture(bool cop)
    {
        int index = (cop ? 0 : 1);
        return LoadTexture(s_FrontEndFilePaths[index]);
    }

    public static Texture2D GetFrontEndCopTexture()
    {
        return GetFrontEndTexture(true);
    }

    public static Texture2D GetFrontEndRacerTexture()
    {
        return GetFrontEndTexture(false);
    }

    public static Texture2D GetShowroomTexture(bool cop)
    {
        int index = (cop ? 0 : 1);
        return LoadTexture(s_ShowroomFilePaths[index]);
    }

    public static Texture2D GetShowroomCopTexture()
    {
        return GetShowroomTexture(true);
    }

    public static Texture2D GetShowroomRacerTexture()
    {
        return GetShowroomTexture(false);
    }

    private static Texture2D LoadTexture(string filepath)
    {
        System.Collections.Generic.List<Object3D> objects = Loader.Load(filepath);

        Texture2D texture = null;
        // Only the first loaded object is used, cast to an image. An empty load returns null, and
        // the settings below are then skipped.
        if (objects.Count > 0)
        {
            Image2D image = Image2D.m3g_cast(objects[0]);
            image.LoadTexture();

            // The texture should be created from our loaded image.
            texture = new Texture2D(image);
        }

        if (texture != null)
        {
            // Sets additive blending with clamped wrapping, so the map does not repeat at its
            // edges.
            texture.SetBlending(Texture2D.Func.FUNC_ADD);    // 0xE0
            texture.SetWrapping(Texture2D.Wrap.WRAP_CLAMP, Texture2D.Wrap.WRAP_CLAMP);
            texture.SetFiltering(Texture2D.Filter.FILTER_NEAREST, Texture2D.Filter.FILTER_LINEAR); // 210,209
        }

        return texture;
    }
}

}
