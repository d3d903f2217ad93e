/*
 * Holds a line and column pair: the constructor stores beginPos as Line and endPos as Column, and
 * Reset sets both to -1.
 */
namespace App.FileSystem
{
    public struct TextPosition
    {
        public TextPosition(int beginPos, int endPos)
        {
            this.Line = beginPos;
            this.Column = endPos;
        }

        public void Reset()
        {
            this.Line = -1;
            this.Column = -1;
        }

        public int Line;

        public int Column;
    }
}
