/*
 * Mutable value-type pair of integer screen coordinates, with a copy constructor and an in-place
 * setter for both fields.
 */
namespace sydaro.ui {
    public struct ScreenPoint {
        public ScreenPoint( ScreenPoint other ) {
            x = other.x;
            y = other.y;
        }

        public ScreenPoint( int initX, int initY ) {
            x = initX;
            y = initY;
        }

        public void Set( int newX, int newY ) {
            x = newX;
            y = newY;
        }

        public int x;
        public int y;
    }
}
