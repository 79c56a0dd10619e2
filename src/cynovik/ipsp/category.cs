/*
 * Holds a numeric category ID and a title, both set only in the constructor and read back through
 * getters.
 */
namespace cynovik.ipsp {
    public class Category {

        public Category(int categoryId, string title) {
            m_CategoryID = categoryId;
            m_Title = title;
        }

        public int GetCategoryID() {
            return m_CategoryID;
        }

        public string GetTitle() {
            return m_Title;
        }

        private int m_CategoryID;

        private string m_Title;
    }
}
