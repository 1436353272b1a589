/// <summary>
/// Linear quadtree for broad-phase collision. init builds every cell of every level in one array,
/// level by level, so level L starts at index (4^L-1)/3 and cell e has children 4e+1 to 4e+4.
/// regist files each object into the smallest cell that contains its rectangle, found from the
/// Morton codes of its two corners. calcAllCollisionList then walks the tree depth first and writes
/// candidate pairs into m_CheckList, pairing objects within a cell and each object with those in
/// all of its ancestor cells.
/// </summary>
class CLiner4TreeManager                                //4分木による空間ソートクラスの定義
{
    public const int CLINER4TREEMANAGER_MAXLEVEL = 9;		//空間レベルの最大

    // コレクション
    public uint[] m_iPow = new uint[CLINER4TREEMANAGER_MAXLEVEL + 1];                    //４の乗数

    const int BufferSize = 60 * 1024;
    public uint m_uiDim;						    //分割レベル（外部から取得するとき便利なため）
    /// <summary>
    /// Flat output of the traversal: entries 2k and 2k+1 form one pair, and the array doubles when
    /// a write would overflow it.
    /// </summary>
    public CTreeList[] m_CheckList = new CTreeList[BufferSize];
    public CCell[] m_ppCellAry;				//空間セルクラスのアドレス配列のアドレス
    public float m_fW, m_fH;					    //ツリーの幅及び高さ
    public float m_fLeft, m_fTop;					//左上のＸ、Ｙ座標
    public float m_fUnit_W, m_fUnit_H;              //単位空間の幅・高さ
    public int m_nCellNum;					//空間の数
    public uint m_uiLevel;					        //分割レベル（内部的に使用するもの）
    int checkListCount;
    int treeStackCount;
    /// <summary>
    /// Objects of the cells on the current path from the root, used as partners for objects in
    /// deeper cells.
    /// </summary>
    public CTreeList[] m_TreeStack = new CTreeList[BufferSize];


    public void CreateStack(int stack_num)
    {

    }

    public bool init(int Level, float left, float top, float right, float bottom)                              //初期化
    {
        if (CLINER4TREEMANAGER_MAXLEVEL <= Level)
        {														//空間ツリーの最大レベルチェック
            return false;
        }

        deleteCell();

        // 4の乗数をテーブル化
        m_iPow[0] = 1;
        for (int i = 1; i < CLINER4TREEMANAGER_MAXLEVEL + 1; i++)
            m_iPow[i] = m_iPow[i - 1] * 4;

        // 全セルの個数を計算
        m_nCellNum = (int)((m_iPow[Level + 1] - 1) / 3);




        #region

        m_ppCellAry = new CCell[m_nCellNum];					//空間セルポインタ配列作成

        for (int i = 0; i < m_nCellNum; i++)
        {
            m_ppCellAry[i] = new CCell(i);                          //空間セル作成
        }

        #endregion



        m_fLeft = left;												//左上のＸ座標
        m_fTop = top;												//左上のＹ座標
        m_fW = right - left;													//幅
        m_fH = bottom - top;													//高さ

        // 単位セルのサイズを計算
        m_fUnit_W = m_fW / (1 << Level);										//単位セルの幅
        m_fUnit_H = m_fH / (1 << Level);										//単位セルの高さ

        m_uiLevel = (uint)Level;												//分割レベル

        return true;
    }
    public bool regist(float left, float top, float right, float bottom, CTreeList pList)                 //オブジェの登録
    {
        int Elem = getMortonNumber(left, top, right, bottom);	//登録空間番号を算出		
        // getMortonNumber returns int.MaxValue when the index passes the cell count, and this
        // check turns that into false.
        if (0 > Elem || m_nCellNum <= Elem)
        {													//空間範囲内確認
            return false;
        }

        // push moves the node to the head of this cell's list, unlinking it from any earlier list
        // first.
        pList.registCell(m_ppCellAry[Elem]);						// セルのポインタを渡す
        return m_ppCellAry[Elem].push(pList);				//リストに登録
    }
    public int calcAllCollisionList()                            //当たり判定の実行
    {
        checkListCount = 0;
        treeStackCount = 0;

        // Example: A in the root and B, C in cell 1 give the pairs B-C, B-A and C-A, so 6 is
        // returned.
        getCollisionList(0);                                    //全体走査

        return checkListCount;
    }


    public bool getCollisionList(int Elem)											//当たり判定リストの取得
    {
        CTreeList pList0 = (CTreeList)m_ppCellAry[Elem].getFirstObj().m_pNext;			//セル内リストの先頭を指す
        CTreeList pList1;
        CTreeList pList2;
        int i;
        int id;

        //対象空間のリストについて総当たりで当たり判定
        while (pList0 != null)
        {
            pList1 = (CTreeList)pList0.m_pNext;
            //同じ空間の属するリストについて、当たり判定リストを作成
            while (pList1 != null)
            {
                if (m_CheckList.Length < checkListCount + 2) System.Array.Resize(ref m_CheckList, m_CheckList.Length * 2);	//足りなければ広げる
                m_CheckList[checkListCount++] = pList0;							//リストを登録
                m_CheckList[checkListCount++] = pList1;							//リストを登録
                pList1 = (CTreeList)pList1.m_pNext;								//リストを登録
            }

            // Pairs this object with every object held by the ancestor cells.
            for (i = 0; i < treeStackCount; ++i)
            {
                if (m_CheckList.Length < checkListCount + 2) System.Array.Resize(ref m_CheckList, m_CheckList.Length * 2);	//足りなければ広げる
                m_CheckList[checkListCount++] = pList0;							//リストを登録
                m_CheckList[checkListCount++] = m_TreeStack[i];					//リストを登録
            }

            pList0 = (CTreeList)pList0.m_pNext;											//次のリストを指す
        }

        bool child = false;
        int temp_count = 0;
        // 指定した空間番号から下位の空間に移動して、衝突判定を繰り返す
        for (i = 0; i < 4; i++)
        {
            // Children of cell Elem are 4*Elem+1 to 4*Elem+4; ids past the array mean Elem is at
            // the finest level.
            id = Elem * 4 + 1 + i;
            if (id < m_nCellNum)
            {
                if (!(m_ppCellAry[Elem * 4 + 1 + i] == null))
                {
                    // This cell's objects go on the stack once, before the first child is visited,
                    // and are popped after all children.
                    if (!child)
                    {
                        pList0 = (CTreeList)m_ppCellAry[Elem].getFirstObj().m_pNext;
                        while (pList0 != null)
                        {
                            m_TreeStack[treeStackCount++] = pList0;
                            ++temp_count;
                            pList0 = (CTreeList)pList0.m_pNext;
                        }
                    }
                    child = true;
                    getCollisionList(Elem * 4 + 1 + i);				//走査
                }
            }
        }

        if (child)
        {
            treeStackCount -= temp_count;
        }

        return true;
    }
    public int getMortonNumber(float left, float top, float right, float bottom)					    //空間番号取得
    {
        int LT_Elem = getPointElem(left, top);										//左上位置の空間番号取得
        int RB_Elem = getPointElem(right, bottom);										//右下位置の空間番号取得

        // Ｌｅｖｅｌ最大空間から、対象オブジェクトの最小包含空間を探し出す
        int def = RB_Elem ^ LT_Elem;

        uint level = 0;
        for (int i = 0; i < m_uiLevel; ++i)
        {
            uint tmp = (uint)(def >> (i * 2)) & 0x03u;
            if (tmp != 0x00)
            {
                level = (uint)(i + 1);
            }
        }

        // Dropping those pairs gives the index within that level, and add_num is the first index
        // of the level. At level 2, corners with codes 0 and 3 give XOR 3, level 1, 3>>2 = 0,
        // offset 1, so cell 1.
        int num = RB_Elem >> ((int)level * 2);
        int add_num = (int)((m_iPow[m_uiLevel - level] - 1) / 3);

        num += add_num;

        if (num > m_nCellNum)
        {
            return int.MaxValue;
        }

        return num;

    }

    public uint bitSeparate32(uint n)                                                   //ビット分割関数
    {
        // Spreads the low 16 bits into the even positions; for example 3 (binary 11) becomes 5
        // (binary 101).
        n = (n | (n << 8)) & 0x00ff00ff;
        n = (n | (n << 4)) & 0x0f0f0f0f;
        n = (n | (n << 2)) & 0x33333333;
        return (n | (n << 1)) & 0x55555555;
    }

    public ushort get2DMortonNumber(ushort x, ushort y)					        //2Dモートン番号を求める
    {
        // x bits sit at even positions and y bits at odd ones, so x 1 and y 1 give 3.
        return (ushort)(bitSeparate32(x) | (bitSeparate32(y) << 1));
    }

    public int getPointElem(float pos_x, float pos_y)					        //指定座標の空間番号取得
    {
        // The offset from the left-top corner divided by the unit size, truncated, gives the
        // finest-level column and row.
        return get2DMortonNumber(((ushort)((pos_x - m_fLeft) / m_fUnit_W)), ((ushort)((pos_y - m_fTop) / m_fUnit_H)));
    }

    void deleteCell()											//空間解放
    {
        if (m_ppCellAry == null) return;

    }

}
