/*
 * Builds a UI layer whose root is a skin-made panel laid out as a vertical box, using PlainSkin
 * when no skin is given, and finds widgets by name. GetWidget matches the root's own name first.
 * It then parks the wanted name in predicateName around a Find call so NamePredicate can compare
 * each visited node with it, and clears it afterwards. Button and Panel creation is handed to the
 * stored skin.
 */
using System;
using cynovik.ui.plain;

namespace cynovik.ui
{
    public class UILayer : scene2d.Scene2DLayer
    {
        public UILayer() : this("UILayer") {}
        /// <summary>
        /// The root is built after the base constructor so SetRoot can send the initial resize
        /// event. The skin-taking constructor builds its root inside the base call, which sends
        /// none.
        /// </summary>
        public UILayer(string debugName) : base(null, debugName) 
        {
            m_Skin = new PlainSkin();
            SetRoot(m_Skin.Panel(VBox.Vbox()));
        }
        
        public UILayer(Skin skin) : this(skin, "UILayer") {}
        public UILayer(Skin skin, string debugName) : base(skin.Panel(VBox.Vbox()), debugName) 
        {
            m_Skin = skin;
        }
        
        public Skin GetSkin()
        {
            return m_Skin;
        }
        
        public Widget GetRootWidget()
        {
            return GetRoot() as Widget;
        }
        
        internal bool NamePredicate(scene2d.Node n)
        {
            Widget w = n as Widget;
            if (w == null)
            {
                return false;
            }
            else return w.GetName() == predicateName;
        }
        
        public Widget GetWidget(string name)
        {
            Widget w = GetRootWidget();
            // A root that is not a Widget yields null before any search.
            if (w == null) return null;
            
            if (w.GetName() == name) return w;
            
            predicateName = name;
            scene2d.Node foundNode = w.Find(NamePredicate);
            predicateName = null;
            
            return foundNode as Widget;
        }

        public Button GetButton(string name)
        {
            return GetWidget(name) as Button;
        }
        
        public Button Button(string name) 
        {
            return m_Skin.Button(name);
        }

        public Panel Panel(ILayoutAlgorithm layout, string name) 
        {
            return m_Skin.Panel(layout, name);
        }
        
        private Skin m_Skin;

        // Predicate under test:
        internal string predicateName;
    }
}
