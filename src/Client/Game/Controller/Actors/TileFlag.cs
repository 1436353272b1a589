/*
 * Stores TileDataProperty values in a BitFlag by passing each enum value as an int to Add and
 * IsContain.
 */
using Client.Framework.Core;
using Client.Game.Controller.Infection;

namespace Client.Game.Controller.Actors
{
    /// <summary>
    /// タイルの性質 (TileDataProperty) のビットフラグ
    /// </summary>
    public class TileFlag : BitFlag
    {
        public void SetBit(TileDataProperty property)
        {
            Add((int)property);
        }

        public bool IsBit(TileDataProperty property)
        {
            return IsContain((int)property);
        }
    }
}
