/*
 * Circle collider: the radius goes into size.x, which both tree registration and the circle test
 * read. The position is flagged dirty, and the tree node points back at this collider.
 */
using UnityEngine;

namespace Client.Framework.Colliders
{
    public class ColliderCircle : ColliderBase
    {
        public ColliderCircle(Vector2 position, float radius)
        {
            shapeType = (int)CollisionConfig.ShapeType.Circle;
            this.position = position;

            //円
            size = new Vector3(radius, 0, 0);
                                                                 
            //データ更新フラグ初期値
            updatePosition = true;

            treeList.registObjHit(this);
        }
    }
}
