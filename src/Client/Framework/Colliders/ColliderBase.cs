/*
 * Base data for a collider: position, size, shape and attribute codes, the latest result, a
 * callback, and its own CTreeList node that links it into the quadtree. SetPosition raises
 * updatePosition only when the position actually changes, and CollisionManager.OnUpdate uses that
 * flag to pick which colliders to re-register.
 */
using System;
using UnityEngine;

namespace Client.Framework.Colliders
{
    public class ColliderBase
    {
        //コライダーの一意ID
        public int uniqId;
        //このコライダーの所有者
        public object parent;
        //当たり判定の形状
        public int shapeType;
        //当たり判定属性
        public int attributeType;
        //判定用データ更新フラグ
        public bool updatePosition;
        //物理座標
        public Vector3 position;
        //物理サイズ
        public Vector3 size;
        //当たり判定初期結果
        public CollisionResult result;
        /// <summary>
        /// Starts as an empty lambda so the manager can invoke it without a null check.
        /// </summary>
        public Action<CollisionResult> onCollision = (a) => { };

        public CTreeList treeList = new CTreeList();

        public virtual void SetPosition(Vector3 position)
        {
            if (this.position != position) updatePosition = true;
            this.position = position;
        }

        public virtual bool IsHit()
        {
            return false;
        }

    }
}
