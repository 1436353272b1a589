/*
 * Holds the tile path the player drew: AddRoute appends at the end, PopRoute takes from the front
 * as the player walks, and WindUpRouteLog removes from the end.
 */
using System.Collections.Generic;
using Client.Game.Controller.Actors;

namespace Client.Game.Controller
{
    /// <summary>
    /// タッチで引いたプレイヤーの道。プレイヤーは先頭から 1 マスずつ進み、巻き戻しは最後のマスから消す
    /// </summary>
    public class RouteController
    {
        public bool playerDead = false;
        private List<Tile> routeLog = new List<Tile>();

        public List<Tile> routeList
        {
            // Returns the live list, not a copy.
            get { return routeLog; }
        }

        /// <summary>
        /// 道の最後 (道が無ければ start) の隣のマスなら道に足す
        /// </summary>
        public bool AddRoute(Tile tile, Tile start)
        {
            var last = routeLog.Count > 0 ? routeLog[routeLog.Count - 1] : start;
            // Only adjacency is checked, not walls. Example: with the end at (2, 2), (2, 3) is
            // added; touching (2, 3) again is rejected because a tile is not next to itself.
            if (!last.IsNext(tile))
            {
                return false;
            }
            routeLog.Add(tile);
            return true;
        }

        public Tile GetLastTile(Tile start)
        {
            return routeLog.Count > 0 ? routeLog[routeLog.Count - 1] : start;
        }

        // 次に進むマス (無ければ null)
        public Tile PopRoute()
        {
            if (routeLog.Count == 0)
            {
                return null;
            }
            var tile = routeLog[0];
            routeLog.RemoveAt(0);
            return tile;
        }

        public void WindUpRouteLog()
        {
            if (routeLog.Count == 0)
            {
                return;
            }
            routeLog.RemoveAt(routeLog.Count - 1);
        }
    }
}
