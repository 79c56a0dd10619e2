namespace cynovik {
    /// <summary>
    /// Basic layer that simply holds a background.
    /// This layer will be drawn as soon as it gets added to the EntityManager.
    /// </summary>
    public class BackgroundLayer: Layer {

        private microedition.m3g.Background m_Background;
        public BackgroundLayer( Color color )
            : this( color, "BackgroundLayer" )
        {
        }
        /// <summary>
        /// Depth clearing is enabled, so every draw clears depth as well as color.
        /// </summary>
        public BackgroundLayer( Color color, string debugName ) : base( debugName ) {
            // This constructor will create a background Object3D.
            m_Background = new microedition.m3g.Background();
            m_Background.SetColor( color.GetARGB() );
            m_Background.SetDepthClearEnable( true );
        }

        public BackgroundLayer( microedition.m3g.Background background )
            : this( background, "BackgroundLayer" )
        {
        }
        /// <summary>
        /// The given background is used as it is. Its depth-clear setting is left unchanged, and
        /// GetBackground returns this same instance.
        /// </summary>
        public BackgroundLayer( microedition.m3g.Background background, string debugName ) : base( debugName ) {
            // This constructor will use an existing background object
            m_Background = background;
        }

        /// <summary>
        /// Drawing this layer consists only of clearing with the background.
        /// </summary>
        public override void OnDraw( microedition.m3g.Renderer renderer ) {
            renderer.Clear( m_Background );
        }

        public microedition.m3g.Background GetBackground() {
            return m_Background;
        }
    }
}
