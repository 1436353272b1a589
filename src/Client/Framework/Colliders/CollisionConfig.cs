/*
 * Lists collision shape kinds; a circle is the only one defined.
 */
namespace Client.Framework.Colliders
{
    public class CollisionConfig
    {
        // 当たり判定の形
        public enum ShapeType
        {
            Circle,
        }
    }
}
