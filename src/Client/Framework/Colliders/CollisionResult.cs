/*
 * One collision outcome: the hit flag, the other collider's owner, the contact point, and the
 * vector that pushes the receiver out.
 */
using UnityEngine;
namespace Client.Framework.Colliders
{
    //当たり判定結果格納用
    public class CollisionResult
    {
        public bool isHit;
        public object parent;
        public Vector3 contactPosision;
        public Vector3 pushVector;

        public void DebugPrintf()
        {
            Debug.Log(string.Format("contactPos:{0} PushVec:{1}", contactPosision.ToString(), pushVector.ToString()));
        }
    }
}
