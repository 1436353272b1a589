/// <summary>
/// One quadtree cell: its index in the tree's cell array and a sentinel head node whose successors
/// are the CTreeList entries filed here; push links each new entry right after the sentinel.
/// </summary>
public class CCell
{
    public int m_nIndex;
    public CTreeList m_TopTreeList;
    public CCell(int index)
    {
        m_nIndex = index;
        m_TopTreeList = new CTreeList();
    }
    //セルの取得
    public CTreeList getFirstObj()
    {
        return m_TopTreeList;
    }
    //登録
    public bool push(CTreeList pList)
    {
        if (null == pList) return false;
        m_TopTreeList.add(pList);
        return true;
    }
    //削除
    public bool onRemove(CTreeList pRemoveObj)
    {
        if (m_nIndex == pRemoveObj.getCellIndex())
        {
            pRemoveObj.unLink();
        }
        return true;
    }

    public void resetLink()
    {
        CTreeList currentList = m_TopTreeList;
        while (currentList.m_pNext != null)
        {
            // Steps forward first and then detaches the node behind, so every node, the sentinel
            // included, ends with no links.
            currentList = (CTreeList)currentList.m_pNext;
            currentList.m_pPrev.unLink();
        }
    }
}
