/// <summary>
/// Value struct pairing an id string with a tile string.
/// </summary>
public struct TargetIndexData
{
    public string id;
    public string tile;

    public TargetIndexData(string a_id, string a_tile)
    {
        id = a_id;
        tile = a_tile;
    }
}
