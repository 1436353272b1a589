/*
 * One map cell, holding its grid coordinates, tile id, property flags and step count to the
 * nearest exit.
 */
using UnityEngine;

namespace Client.Game.Controller.Actors
{
    /// <summary>
    /// マップの 1 マス。x は左から、y は上からのマス目
    /// </summary>
    public class Tile
    {
        public int x;
        public int y;
        public int id;
        public TileFlag flag = new TileFlag();
        // 一番近い出口までの歩数 (-1 はたどり着けない)
        public int exitDistance = -1;

        public Tile(int x, int y, int id)
        {
            this.x = x;
            this.y = y;
            this.id = id;
        }

        public Vector2 position
        {
            get { return new Vector2(x, y); }
        }

        // 上下左右の隣か
        public bool IsNext(Tile tile)
        {
            // Diagonals give 2 and the tile itself gives 0, so only the four sides count.
            return Mathf.Abs(tile.x - x) + Mathf.Abs(tile.y - y) == 1;
        }
    }
}
