/*
 * Builds the play map from the first layer of a loaded map: tiles get wall, exit or bag flags, and
 * start tiles spawn humans (White) or the player (Black), all registered with the
 * CollisionManager. A breadth-first search then stores each tile's step count to the nearest exit.
 * OnUpdate extends the player's route from touch, moves the player and each human, and runs
 * collisions, whose callbacks turn touched humans into zombies. It then redraws the map as one
 * line of characters per row.
 */
using System.Collections.Generic;
using System.Text;
using Client.Framework.Colliders;
using Client.Framework.Core;
using Client.Framework.InputDevice;
using Client.Framework.Sounds;
using Client.Framework.Tiled;
using Client.Game.Controller.Infection;
using Client.Game.View.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.Controller.Actors
{
    /// <summary>
    /// プレイシーンの人とマップ。人間は一番近い出口へ歩き、プレイヤー (ゾンビ) はタッチで引いた道を歩く。
    /// ゾンビに触れた人間はゾンビになる。windUp の間は誰も動かない
    /// </summary>
    public class HumanActorManager : SceneSingleton<HumanActorManager>
    {
        // マップのタイル番号
        public enum TileType
        {
            /// <summary>
            /// Compared with the map's tile id; start tiles get no flag, so they are walkable
            /// floor.
            /// </summary>
            Floor = 0,
            Wall = 1,
            Exit = 2,
            Bags = 3,
            HumanStart = 4,
            PlayerStart = 5,
        }

        private const float WhiteSpeed = 0.5f;
        private const float PlayerSpeed = 2f;
        private const float ColliderRadius = 0.35f;

        /// <summary>
        /// OnUpdate reads this every frame, so the map needs a PlayerStart tile; if there are
        /// several, the last one read becomes inputActor.
        /// </summary>
        public HumanActor inputActor;
        public HumanActor firstExitActor;
        /// <summary>
        /// While true, input, movement and collisions stop, but the arrow and map text still
        /// refresh.
        /// </summary>
        public bool windUp = false;

        private Tile[,] tiles;
        private int width;
        private int height;
        private Vector2 tileSize;
        private List<HumanActor> actorList = new List<HumanActor>();
        private RouteController routeController;
        private List<Text> rowTextList = new List<Text>();

        /// <summary>
        /// 読んだマップの最初のレイヤーからタイルと人を作る。speedRate はプレイヤーの速さの倍率
        /// </summary>
        public void Initialize(Loader loader, RouteController routeController, float speedRate)
        {
            this.routeController = routeController;
            var layer = loader.layers[0];
            width = layer.width;
            height = layer.height;
            tileSize = new Vector2(loader.tileWidth, loader.tileHeight);

            // The collision area is the map plus a one-tile margin on each side, so a 10×8 map
            // covers -1 to 11 by -1 to 9.
            SceneSingleton<CollisionManager>.Instance.Initialize(2, new Rect(-1f, -1f, width + 2, height + 2));
            SceneSingleton<CollisionManager>.Instance.SetAttribute((int)HumanActor.ActorType.Black, (int)HumanActor.ActorType.White, true);

            tiles = new Tile[width, height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var tile = new Tile(x, y, layer.GetSerialtileId(x, y));
                    tiles[x, y] = tile;
                    switch ((TileType)tile.id)
                    {
                    case TileType.Wall: tile.flag.SetBit(TileDataProperty.Wall); break;
                    case TileType.Exit: tile.flag.SetBit(TileDataProperty.Exit); break;
                    case TileType.Bags: tile.flag.SetBit(TileDataProperty.Bags); break;
                    case TileType.HumanStart:
                        _AddActor(new HumanActor(HumanActor.ActorType.White, tile, WhiteSpeed, ColliderRadius));
                        break;
                    case TileType.PlayerStart:
                        inputActor = new HumanActor(HumanActor.ActorType.Black, tile, PlayerSpeed * speedRate, ColliderRadius);
                        inputActor.isPlayer = true;
                        _AddActor(inputActor);
                        break;
                    }
                }
                var row = new GameObject("Row" + y).AddComponent<Text>();
                row.transform.SetParent(cachedTransform);
                rowTextList.Add(row);
            }
            // Runs after the loop because the search needs every tile with its Wall and Exit flags
            // already set.
            _SetExitDistance();
            _UpdateView();
        }

        public Tile GetTile(int x, int y)
        {
            if (x < 0 || width <= x || y < 0 || height <= y)
            {
                return null;
            }
            return tiles[x, y];
        }

        /// <summary>
        /// 画面の位置 (左下が原点、マップは画面の上端から) にあるマス。マップの外なら null
        /// </summary>
        public Tile GetTouchTile(Vector2 screenPosition)
        {
            // Screen y grows upward but tile y grows downward, so it is flipped. Example: with
            // 32×32 tiles on a 640-high screen, a touch at (40, 600) gives tile (1, 1).
            return GetTile(Mathf.FloorToInt(screenPosition.x / tileSize.x), Mathf.FloorToInt((Screen.height - screenPosition.y) / tileSize.y));
        }

        public Vector2 GetScreenPosition(Vector2 tilePosition)
        {
            // Returns the tile's centre, so tile (1, 1) in the example above gives (48, 592).
            return new Vector2((tilePosition.x + 0.5f) * tileSize.x, Screen.height - (tilePosition.y + 0.5f) * tileSize.y);
        }

        public int GetBlackCount()
        {
            // Counts the player and every converted human; Black actors never get the exited flag.
            return actorList.FindAll(actor => actor.actorType == HumanActor.ActorType.Black).Count;
        }

        public int GetRestHumanCount()
        {
            return actorList.FindAll(actor => actor.actorType == HumanActor.ActorType.White && !actor.exited).Count;
        }

        public void OnUpdate()
        {
            if (!windUp)
            {
                // Input runs first so a tile drawn this frame can be taken by the player in the
                // same update; collisions run after all moves so they see the new positions.
                _InputRoute();
                foreach (var actor in actorList)
                {
                    if (actor.isPlayer)
                    {
                        _UpdatePlayer(actor);
                    }
                    else if (actor.actorType == HumanActor.ActorType.White && !actor.exited)
                    {
                        _UpdateWhite(actor);
                    }
                }
                SceneSingleton<CollisionManager>.Instance.OnUpdate();
            }
            // The arrow sits on the route's last tile, or on the tile the player is heading to or
            // standing on when the route is empty.
            var routeEnd = routeController.GetLastTile(inputActor.nextTile ?? inputActor.currentTile);
            SceneSingleton<SlideArrowContainer>.Instance.SetPosition(GetScreenPosition(routeEnd.position), tileSize);
            _UpdateView();
        }

        private void _AddActor(HumanActor actor)
        {
            // Whichever collider reports the hit, the other actor is passed to _Infect, which acts
            // only on a White that has not exited.
            actor.collider.onCollision = (result) => _Infect((HumanActor)result.parent);
            actorList.Add(actor);
            SceneSingleton<CollisionManager>.Instance.AddCollider(actor.collider);
        }

        // タッチしているマスが道の最後の隣なら道を伸ばす (なぞると続けて伸びる)
        private void _InputRoute()
        {
            if (GameSingleton<InputManager>.Instance.touchCount == 0 || routeController.playerDead)
            {
                return;
            }
            // Only the first touch is read, and the route starts from where the player is heading,
            // not from where it stands.
            var tile = GetTouchTile(Input.GetTouch(0).position);
            if (tile != null)
            {
                routeController.AddRoute(tile, inputActor.nextTile ?? inputActor.currentTile);
            }
        }

        // 道を 1 マスずつ進む。壁に踏み込むと死ぬ
        private void _UpdatePlayer(HumanActor player)
        {
            if (routeController.playerDead)
            {
                return;
            }
            // A new route tile is taken only after the previous one is reached, so the player
            // moves tile by tile.
            if (player.nextTile == null)
            {
                var next = routeController.PopRoute();
                if (next == null)
                {
                    return;
                }
                // Routes are checked for adjacency only, so a wall can be in them; stepping onto
                // it sets playerDead, which stops the player's input and movement.
                if (next.flag.IsBit(TileDataProperty.Wall))
                {
                    routeController.playerDead = true;
                    GameSingleton<SoundManager>.Instance.PlaySE("se2_dead1");
                    return;
                }
                player.nextTile = next;
            }
            player.Move(Time.deltaTime);
        }

        // 出口までの歩数が一つ少ない隣へ進む。出口に着いたら外に出る
        private void _UpdateWhite(HumanActor white)
        {
            if (white.nextTile == null)
            {
                var current = white.currentTile;
                // Neighbours are tried up, down, left, then right, and the first with one step
                // less to an exit wins. A human on a tile with no path to an exit finds none and
                // stays put.
                foreach (var next in new[] { GetTile(current.x, current.y - 1), GetTile(current.x, current.y + 1), GetTile(current.x - 1, current.y), GetTile(current.x + 1, current.y) })
                {
                    if (next != null && next.exitDistance >= 0 && next.exitDistance == current.exitDistance - 1)
                    {
                        white.nextTile = next;
                        break;
                    }
                }
            }
            // A human exits only on the frame Move reports arrival at a tile flagged Exit.
            if (!white.Move(Time.deltaTime) || !white.currentTile.flag.IsBit(TileDataProperty.Exit))
            {
                return;
            }
            white.exited = true;
            // The collider is removed so an exited human can no longer be infected; the actor
            // stays in actorList but is skipped from then on.
            SceneSingleton<CollisionManager>.Instance.RemoveCollider(white.collider);
            if (firstExitActor == null)
            {
                firstExitActor = white;
            }
            GameSingleton<SoundManager>.Instance.PlaySE("se4_escape");
        }

        private void _Infect(HumanActor white)
        {
            if (white.actorType != HumanActor.ActorType.White || white.exited)
            {
                return;
            }
            white.actorType = HumanActor.ActorType.Black;
            white.collider.attributeType = (int)HumanActor.ActorType.Black;
            // A converted actor is neither the player nor White, so OnUpdate no longer moves it;
            // clearing nextTile leaves it where the collision happened, possibly between tiles.
            white.nextTile = null;
            GameSingleton<SoundManager>.Instance.PlaySE("se1_attack");
        }

        // 出口から壁以外をたどった歩数
        private void _SetExitDistance()
        {
            // Multi-source, four-way breadth-first search from every exit through non-wall tiles.
            // Example: an exit at (0, 0) gives (1, 0) distance 1 and (2, 0) distance 2; walls and
            // unreachable tiles keep -1.
            var queue = new Queue<Tile>();
            foreach (var tile in tiles)
            {
                if (tile.flag.IsBit(TileDataProperty.Exit))
                {
                    tile.exitDistance = 0;
                    queue.Enqueue(tile);
                }
            }
            while (queue.Count > 0)
            {
                var tile = queue.Dequeue();
                foreach (var next in new[] { GetTile(tile.x, tile.y - 1), GetTile(tile.x, tile.y + 1), GetTile(tile.x - 1, tile.y), GetTile(tile.x + 1, tile.y) })
                {
                    if (next != null && next.exitDistance < 0 && !next.flag.IsBit(TileDataProperty.Wall))
                    {
                        next.exitDistance = tile.exitDistance + 1;
                        queue.Enqueue(next);
                    }
                }
            }
        }

        // マップを行ごとの文字で見せる (# 壁, E 出口, B 荷物, * 道, h 人間, z ゾンビ, P プレイヤー, X 死んだプレイヤー)
        private void _UpdateView()
        {
            var rows = new StringBuilder[height];
            for (int y = 0; y < height; y++)
            {
                rows[y] = new StringBuilder();
                for (int x = 0; x < width; x++)
                {
                    var flag = tiles[x, y].flag;
                    rows[y].Append(flag.IsBit(TileDataProperty.Wall) ? '#' : flag.IsBit(TileDataProperty.Exit) ? 'E' : flag.IsBit(TileDataProperty.Bags) ? 'B' : '.');
                }
            }
            foreach (var tile in routeController.routeList)
            {
                rows[tile.y][tile.x] = '*';
            }
            foreach (var actor in actorList)
            {
                if (actor.exited)
                {
                    continue;
                }
                char mark = actor.isPlayer ? (routeController.playerDead ? 'X' : 'P') : actor.actorType == HumanActor.ActorType.White ? 'h' : 'z';
                // Positions are rounded to the nearest tile, so an actor at (1.6, 2) is drawn in
                // column 2.
                int x = Mathf.RoundToInt(actor.position.x);
                int y = Mathf.RoundToInt(actor.position.y);
                // Keeps a living player's P when another actor drawn after it shares its tile.
                if (!actor.isPlayer && rows[y][x] == 'P')
                {
                    continue;
                }
                rows[y][x] = mark;
            }
            for (int y = 0; y < height; y++)
            {
                rowTextList[y].text = rows[y].ToString();
            }
        }
    }
}
