/*
 * Wraps an int as a set of bit flags, with add, remove and test operations and a 32-character
 * binary dump.
 */
namespace Client.Framework.Core
{
    /// <summary>
    /// ビットフラグ
    /// </summary>
    public class BitFlag
    {
        private int flag = 0;

        public int Get() { return flag; }
        public void Set(int _flag) { flag = _flag; }

        public void Add(int _flag) { flag |= _flag; }
        public void Remove(int _flag) { flag &= ~_flag; }

        /// <summary>
        /// True if any bit of the mask is set, not only when all of them are; flag 0b0100 with mask
        /// 0b0110 gives true.
        /// </summary>
        public bool IsContain(int _flag) { return (flag & _flag) != 0 ? true : false; }
        public bool IsEqual(int _flag) { return flag == _flag ? true : false; }

        public override string ToString()
        {
            string str = string.Empty;
            // Most significant bit first, so flag 5 gives 29 zeros followed by 101.
            for (int i = 31; i >= 0; --i)
            {
                int bit = (flag >> i) & 1;
                str += bit.ToString();
            }

            return str;
        }
    }

}
