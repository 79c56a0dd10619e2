namespace cynovik.m3g {
    public class m3g {
        public enum M3GUserParameter {
            UserParameterName               = 0,
            UserParameterTexturePackSerialized = 500,
            UserParameterExternTexture      = 900,
            UserParameterAutoLODBias        = 600,
            UserParameterAppearanceColour   = 601
        };
    }
}
