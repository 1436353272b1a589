/// <summary>
/// Doubly linked list node in which any node can serve as a head. add inserts a node right after
/// this one and insert appends it at the tail; both unlink the node first, so it belongs to one
/// list at a time.
/// </summary>
public class CList
{
    public CList m_pPrev;			//前方向のリスト
    public CList m_pNext;			//次方向のリスト

    //コンストラクタ
    public CList()
    {
        m_pPrev = null;
        m_pNext = null;
    }
    // 順方向にリストを追加
    public void add(CList pAddList)
    {
        pAddList.unLink();

        pAddList.m_pPrev = this;

        if (m_pNext != null)
        {			//次のアドレスの前に追加したアドレスを登録
            pAddList.m_pNext = m_pNext;
            m_pNext.m_pPrev = pAddList;
        }
        m_pNext = pAddList;										//順方向リストに追加
    }

    // 最後尾のつなげる
    public void insert(CList pAddList)
    {
        pAddList.unLink();

        var pList = this;
        while (pList.m_pNext != null) pList = pList.m_pNext;
        pList.m_pNext = pAddList;
        pAddList.m_pPrev = pList;
    }

    public bool unLink()
    {
        var b = false;
        //前のオブジェクトと次のオブジェクトを相互リンク
        if (m_pPrev != null)
        {
            b = true;
            m_pPrev.m_pNext = m_pNext;
        }
        if (m_pNext != null)
        {
            b = true;
            m_pNext.m_pPrev = m_pPrev;
        }

        m_pPrev = m_pNext = null;

        // True when the node had at least one neighbour before it was detached.
        return b;
    }

    public int size()
    {
        int count = 1;
        // Counts this node and every node after it; called on S in S-A-B, the cursor visits A and
        // B and count ends at 3.
        for (CList cursor = m_pNext; cursor != null; cursor = cursor.m_pNext, ++count) ;
        return count;
    }

    public int pos()
    {
        var count = 0;
        // Walks back to the first node and then forward, counting steps, so the first node gives
        // 0.
        var pBegin = ((m_pPrev != null) ? m_pPrev : this);
        while (pBegin.m_pPrev != null) pBegin = pBegin.m_pPrev;
        while (pBegin != this)
        {
            ++count;
            pBegin = pBegin.m_pNext;
        }
        return count;
    }

    CList getPrev()
    {
        return m_pPrev;
    }

    void setPrev(CList p)
    {
        m_pPrev = p;
    }

    CList getNext()
    {
        return m_pNext;
    }

    void setNext(CList p)
    {
        m_pNext = p;
    }
}
