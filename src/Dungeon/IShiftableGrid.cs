/*
 * Two-dimensional grid of Width by Height indexed by x and y, giving each cell's game object and
 * moving contents from one cell to another.
 */
using UnityEngine;

namespace Dungeon 
{
    public interface IShiftableGrid<T>
    {
        public int Width { get; }
        public int Height { get; }
        public T this[int x, int y] { get; set; }
        public GameObject GetGameObject(int x, int y);
        public void ChangePosition(int previousX, int previousY, int newX, int newY);
    }
}
