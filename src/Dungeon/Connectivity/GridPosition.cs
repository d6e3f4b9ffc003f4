namespace Dungeon.Connectivity
{
    /// <summary>
    /// A cell of the board grid: x grows eastwards, y northwards.
    /// </summary>
    public struct GridPosition
    {
        public int x;
        public int y;

        public GridPosition(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// The next cell on a side (0 N, 1 E, 2 S, 3 O).
        /// </summary>
        public GridPosition Step(int sideIndex)
        {
            switch (sideIndex)
            {
                case 0: return new GridPosition(x, y + 1);
                case 1: return new GridPosition(x + 1, y);
                case 2: return new GridPosition(x, y - 1);
                default: return new GridPosition(x - 1, y);
            }
        }

        public override string ToString()
        {
            return "(" + x + "," + y + ")";
        }
    }
}
