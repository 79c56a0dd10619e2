/*
 * Text entity whose string can be replaced at run time. Setting a different string marks the case
 * transform dirty and restarts scrolling. Setting the same string restarts scrolling only once the
 * ticker or vertical scroll has finished. Duplicate copies base state and the current string into
 * a new instance, and Reset empties both the cache list and the text.
 */
using System.Collections.Generic;

namespace cynovik.layout {
    public class MutableText : AbstractText {

        protected void DuplicateTo( MutableText target ) {
            base.DuplicateTo( target );
            target.m_Text = m_Text;
        }

        public MutableText() {
        }

        public void SetText( string text ) {
            if ( text != m_Text ) {
                // keep track of different text strings: Debug cache will report value > max cached value
                //  in that case set capacity to prevent downsizing too early
                const int debugMinSizeOfStringsToCache = 32;
                // Every changed string shorter than 32 characters is appended to m_Cache,
                // duplicates included. Once the list holds more than 32 entries, its capacity is
                // raised to 8192, and only Reset empties it.
                if ( text.Length < debugMinSizeOfStringsToCache ) {
                    m_Cache.Add( text );
                    const int debugMinNumberOfStringsToCache = 32;
                    if ( m_Cache.Count > debugMinNumberOfStringsToCache && m_Cache.Capacity < 8192 ) {
                        m_Cache.Capacity = 8192;
                    }
                }

                // The case transform is marked dirty after the new text is stored, so the
                // transform is rebuilt from this string.
                m_Text = text;
                SetCaseTransformDirty();
                ResetScrolling();
            }
            else {
                if( IsTickerFinished() || IsVerticalScrollFinished() )
                {
                    ResetScrolling();
                }
            }
        }

        public override string GetString() {
            return m_Text;
        }

        public override Entity Duplicate() {
            MutableText mutableText = new MutableText();
            DuplicateTo( mutableText );
            return mutableText;
        }

        public override void Reset() {
            m_Cache.Clear();
            base.Reset();
            m_Text = "";
        }

        private string m_Text = "";
        private List<string> m_Cache = new List<string>();
    }
}
