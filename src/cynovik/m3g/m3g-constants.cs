/*
 * Gathers numeric constants for the 3D layer: user-parameter IDs in an enum with explicit values,
 * and integer aliases for a vertex array subtype and for animation track targets taken from the
 * microedition.m3g types.
 */
namespace cynovik.m3g {
    public class m3g {
        public enum M3GUserParameter {
            UserParameterName               = 0,
            UserParameterTexturePackSerialized = 500,
            UserParameterExternTexture      = 900,
            /// <summary>
            /// Values are explicit and not in declaration order, so 600 and 601 are declared after
            /// 900.
            /// </summary>
            UserParameterAutoLODBias        = 600,
            UserParameterAppearanceColour   = 601
        };
    }

    // M3G constants as the model tools name them.
    public class M3G {
        public const int BYTE = (int)VertexArraySubtype.M3G_BYTE;
        public const int ORIENTATION = microedition.m3g.AnimationTrack.ORIENTATION;
        public const int PICKABILITY = microedition.m3g.AnimationTrack.PICKABILITY;
        public const int SCALE = microedition.m3g.AnimationTrack.SCALE;
        public const int TRANSLATION = microedition.m3g.AnimationTrack.TRANSLATION;
        public const int VISIBILITY = microedition.m3g.AnimationTrack.VISIBILITY;
    }
}
