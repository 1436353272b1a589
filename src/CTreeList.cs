/*
 * Ties a list node to a collider and records which CCell holds it; getCellIndex returns -1 when no
 * cell is set, which is the state after CollisionManager removes the collider.
 */
using Client.Framework.Colliders;

public class CTreeList : CList
{
    public CCell m_pCell;                                           //登録セルポインタ
    public ColliderBase m_pObject;                                 //オブジェクトポインタ
    public CTreeList()
    {
        m_pCell = null;
    }
    public void registCell(CCell pCell)
    {
        m_pCell = pCell;
    }
    public int getCellIndex()
    {
        if (m_pCell == null) return -1;
        return m_pCell.m_nIndex;
    }

    public void registObjHit(ColliderBase pObjHit)
    {
        m_pObject = pObjHit;
    }
}
