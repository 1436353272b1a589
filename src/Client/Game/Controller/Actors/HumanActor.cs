/*
 * One walker on the grid, holding its tile, a position in tile units and a circle collider that
 * follows it; Move slides it toward nextTile at speed tiles per second.
 */
using Client.Framework.Colliders;
using UnityEngine;

namespace Client.Game.Controller.Actors
{
    /// <summary>
    /// マップの上の人。White は人間、Black はゾンビ (プレイヤーも Black)。位置はマス目の単位
    /// </summary>
    public class HumanActor
    {
        public enum ActorType
        {
            Black = 0,
            White = 1,
        }

        public ActorType actorType;
        public bool isPlayer;
        public bool exited = false;
        public Tile currentTile;
        public Tile nextTile;
        public Vector2 position;
        public float speed;
        public ColliderCircle collider;

        public HumanActor(ActorType actorType, Tile tile, float speed, float radius)
        {
            this.actorType = actorType;
            this.currentTile = tile;
            this.position = tile.position;
            this.speed = speed;
            this.collider = new ColliderCircle(position, radius);
            // The collider's attribute mirrors actorType, and parent lets collision callbacks get
            // back to this actor.
            this.collider.attributeType = (int)actorType;
            this.collider.parent = this;
        }

        /// <summary>
        /// nextTile へ speed マス/秒で進む。着いたら currentTile にして true
        /// </summary>
        public bool Move(float deltaTime)
        {
            if (nextTile == null)
            {
                return false;
            }
            var diff = nextTile.position - position;
            var step = speed * deltaTime;
            // Example: speed 2 and deltaTime 0.1 give a step of 0.2; a target 0.15 away is reached
            // and snapped to exactly, while a target 1 away moves 0.2 along the unit direction.
            if (diff.magnitude <= step)
            {
                position = nextTile.position;
                currentTile = nextTile;
                nextTile = null;
            }
            else
            {
                position = position + new Vector2(diff.x / diff.magnitude * step, diff.y / diff.magnitude * step);
            }
            collider.SetPosition(position);
            // True only on the frame of arrival; false while moving or with no target.
            return nextTile == null;
        }
    }
}
