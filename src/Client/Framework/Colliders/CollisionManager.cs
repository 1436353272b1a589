/*
 * Resolves collisions every frame. Colliders are kept in a list and linked into a level-5 linear
 * quadtree over the rectangle given to Initialize. OnUpdate re-registers moved colliders, takes
 * candidate pairs from the tree, filters them through a directed attribute matrix, tests them with
 * CollisionCalculater and calls the receiving collider's onCollision. Initialize must run before
 * any other call, since it creates the tree, the matrix and the result pool.
 */
using Client.Framework.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Framework.Colliders
{
    //当たり判定の管理
    public class CollisionManager : SceneSingleton<CollisionManager>
    {
        private bool[][] attributes = default(bool[][]);

        //空間制御深度（基本固定値）
        const int PARTITION_LEVEL = 5;

        //空間制御の最大範囲
        const float WORLD_LEFT = -10;
        const float WORLD_RIGHT = WORLD_LEFT + 148;
        const float WORLD_TOP = -10;
        const float WORLD_BOTTOM = WORLD_TOP + 148;

        //衝突検出用空間分割ツリーマネージャー
        CLiner4TreeManager m_pTreeManager;

        //当たり判定リスト
        List<ColliderBase> colliders = new List<ColliderBase>();
        //結果の再利用リスト
        List<CollisionResult> resultList = default(List<CollisionResult>);

        public CollisionManager()
        {

        }

        public void Initialize(int attributeCount, Rect worldSize)
        {
            base.Initialize();
            attributes = new bool[attributeCount][];
            for (int i = 0; i < attributeCount; i++)
            {
                attributes[i] = new bool[attributeCount];
            }
            resultList = new List<CollisionResult>();

            m_pTreeManager = new CLiner4TreeManager();
            m_pTreeManager.init(PARTITION_LEVEL, worldSize.left, worldSize.top, worldSize.right, worldSize.bottom);
        }

        //コライダーの登録
        public void AddCollider(ColliderBase collider)
        {
            colliders.Add(collider);
            // Adds one pooled result per collider, so the pool starts out as large as the collider
            // count.
            resultList.Add(new CollisionResult());
            RegistTree(collider);
        }

        //コライダーの消去
        public void RemoveCollider(ColliderBase collider)
        {
            colliders.Remove(collider);
            RemoveTree(collider);
        }

        private void RegistTree(ColliderBase collider)
        {
            // Registers the circle's bounding square; a centre at (10,20) with radius 2 gives
            // (8,18)-(12,22).
            m_pTreeManager.regist(
                collider.position.x - collider.size.x, collider.position.y - collider.size.x,
                collider.position.x + collider.size.x, collider.position.y + collider.size.x,
                collider.treeList
            );
        }

        private void RemoveTree(ColliderBase collider)
        {
            // Unlinking and clearing the cell takes the node out of the tree; a removed collider
            // is also gone from colliders, so OnUpdate never re-registers it.
            collider.treeList.unLink();
            collider.treeList.registCell(null);
        }

        public void SetAttribute(int type1, int type2,bool active)
        {
            // The matrix is directed: [type1][type2] true lets a type1 collider receive hits from
            // type2 colliders.
            attributes[type1][type2] = active;
        }

        public void OnUpdate()
        {
            int motherCount = 0;
            if (resultList == null) return;
            //計算結果を初期化
            for (int i = 0; i < resultList.Count; i++)
            {
                resultList[i].isHit = false;
            }
            int count = colliders.Count;
            //更新された座標情報で空間ツリーを再構築する
            for (int i = 0; i < count; i++)
            {
                var collider = colliders[i];

                if (!collider.updatePosition) continue;

                RemoveTree(collider);
                RegistTree(collider);

                collider.updatePosition = false;
            }

            //空間ツリーを基にした衝突判定のリストを取得
            int treeNum = m_pTreeManager.calcAllCollisionList();
            var checkList = m_pTreeManager.m_CheckList;
            for (int i = 0; i < treeNum / 2; i++)
            {
                var collider1 = checkList[i * 2].m_pObject;
                var collider2 = checkList[i * 2 + 1].m_pObject;

                // Only one order is processed per pair; when the first order is allowed the swap
                // is skipped, so only that collider1 gets the callback.
                if (!attributes[collider1.attributeType][collider2.attributeType])
                {
                    //順番逆にして再チェック
                    var c = collider1;
                    collider1 = collider2;
                    collider2 = c;
                    if (!attributes[collider1.attributeType][collider2.attributeType]) continue;
                }

                CollisionCalculater.Calc(resultList[motherCount], collider1, collider2);

                if (!resultList[motherCount].isHit) continue;

                // Each hit uses its own pooled result within the frame, but results are reset and
                // refilled on the next frame, so callbacks must copy any data they keep.
                resultList[motherCount].parent = collider2.parent;
                //コールバック
                collider1.onCollision(resultList[motherCount]);
                motherCount++;
                if (resultList.Count <= motherCount)
                {
                    // When motherCount reaches the pool size this adds exactly one entry, keeping
                    // a free result ready for the next hit.
                    for (int j = 0; j < motherCount - resultList.Count + 1; j++)
                    {
                        resultList.Add(new CollisionResult());
                    }
                }
            }

        }

    }
}
