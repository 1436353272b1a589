namespace Client.Game.Controller.Infection
{
    /// <summary>
    /// マップのタイルの性質 (TileFlag のビット)
    /// </summary>
    public enum TileDataProperty
    {
        None = 0,
        Wall = 1,
        Exit = 2,
        Bags = 4,
    }
}
