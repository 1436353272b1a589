/*
 * Computes circle-versus-circle overlap into a reused CollisionResult, dispatching first on
 * collider1's shape and then on collider2's; any other pairing of shapes leaves the result
 * untouched.
 */
using UnityEngine;

namespace  Client.Framework.Colliders
{
    public static class CollisionCalculater
    {

        //当たり判定計算
        public static void Calc(CollisionResult result, ColliderBase collider1, ColliderBase collider2)
        {
            switch ((CollisionConfig.ShapeType)collider1.shapeType)
            {
                case CollisionConfig.ShapeType.Circle: CalcCircle(result, collider1, collider2); break;
            }
        }

        //円と対象との判定
        public static void CalcCircle(CollisionResult result, ColliderBase collider1, ColliderBase collider2)
        {
            switch ((CollisionConfig.ShapeType)collider2.shapeType)
            {
                case CollisionConfig.ShapeType.Circle: Circle2Circle(result, collider1, collider2); break;
            }
        }

        //円と円の判定と矯正ベクトルの計算
        private static void Circle2Circle(CollisionResult result, ColliderBase collider1, ColliderBase collider2)
        {
            result.isHit = false;

            float dx = collider1.position.x - collider2.position.x;
            float dy = collider1.position.y - collider2.position.y;
            float r = collider1.size.x + collider2.size.x;

            float d0 = dx * dx + dy * dy;
            // Touching exactly at the sum of the radii counts as a hit, since only a strictly
            // greater distance returns.
            if (d0 > r * r) return;

            result.isHit = true;

            if(d0 == 0)
            {
                result.contactPosision = collider2.position;
                // With coincident centres there is no direction, so the sign of the result's
                // earlier x push chooses left or right, and the push is 1% of the radius sum.
                float dir = result.pushVector.x > 0 ? 1 : -1;
                result.pushVector = new Vector3(r * dir * 0.01f, r * 0.01f, 0);
            }
            else
            {
                //対象物とcollider1が重なりあった場合の矯正ベクトル
                //矯正量
                float d1 = Mathf.Sqrt(d0);
                Vector3 normal = new Vector3(dx / d1, dy / d1, 0);
                result.contactPosision = collider2.position + normal * collider2.size.x;

                // Example: collider1 at (0,0) with radius 1 and collider2 at (1.5,0) with radius 1
                // give d1 1.5, normal (-1,0), contact (0.5,0) and push (-0.5,0), moving collider1
                // away.
                result.pushVector = normal * (r - d1);
            }

        }
    }
}
