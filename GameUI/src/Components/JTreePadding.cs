/*
 * Holds four integer padding values, one per side, top first.
 */
namespace GameUI.Components
{
    public struct JTreePadding
    {
        public int top;
        public int right;
        public int bottom;
        public int left;
    }
}
