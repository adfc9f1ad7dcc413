/// <summary>
/// Serialized level grid: size plus per-cell square, tool and item codes.
/// </summary>
[System.Serializable]
public class MapData {
    public int width;
    public int height;
    public int[] squares;
    public byte[] tools;
    public int[] items;
}
