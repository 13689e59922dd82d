/*
 * Keeps a width-by-height colour buffer, plus an optional byte mask tagging which drawing owns
 * each pixel, and shows it as a grid of textured tiles. Textures are first stamped into the buffer
 * with DrawTexture2D or DrawTransformedTexture2D. SliceAndPutOnScreen then cuts the buffer into
 * square tiles and instantiates a prefab with its own texture for each tile that has a visible
 * pixel. Afterwards DrawPixel, DrawHorizontalLine and DrawCircle write straight into tile
 * textures, creating missing tiles and marking them dirty, and UpdateTiles uploads the dirty ones.
 * Those writes change textures and mask but not data.
 */
using UnityEngine;

[System.Serializable]
public class GJBitmap
{

	/// <summary>
	/// Row-major pixels, index y * width + x.
	/// </summary>
	public Color[] data;
	/// <summary>
	/// Per-pixel tag indexed [x, y]; allocated only when use_mask is set.
	/// </summary>
	public byte[,] mask;
	protected int _w;
	protected int _h;
	protected bool _use_mask;
    /// <summary>
    /// Pixels at or below this alpha are still drawn but leave the mask unchanged.
    /// </summary>
    public float mask_alpha_treshold;

    protected GameObject[,] tiles;
    protected Texture2D[,] tiles_tx;
    /// <summary>
    /// Tiles whose texture got SetPixel calls since the last UpdateTiles.
    /// </summary>
    protected bool[,] tiles_need_update;
    protected int tiles_x;
    protected int tiles_y;
    protected int tile_size;
    protected int _x0, _y0, _z0;
    protected GameObject tile_prefab;

    public GJBitmap(int width,int height, bool use_mask)
    {
        _w = width;
        _h = height;
        _use_mask = use_mask;
        data = new Color[width * height];
        if (_use_mask)
            mask = new byte[width, height];
    }

    /// <summary>
    /// Copies the texture with its bottom-left at (x0, y0), skipping pixels outside the bitmap.
    /// Fully transparent source pixels are skipped and all others overwrite without blending.
    /// </summary>
    public void DrawTexture2D(Texture2D t2d, int x0, int y0, byte mask_value)
    {
        Color[] cols = t2d.GetPixels();
        int height = t2d.height, width = t2d.width;

        Color c;

        for (int y = 0; y < height; y++)
        {
            int t2d_pos = y * width;
            int y_pos = (y0 + y);
            // Starts one before the row so the increment at the top of the inner loop lands on x0
            // + x, keeping pos in step even when a pixel is skipped.
            int pos = y_pos * _w + x0 - 1;
            for (int x = 0; x < width; x++)
            {
                c = cols[t2d_pos++];
                pos++;

                int x_pos = x0 + x;
                if (x_pos < 0 || y_pos < 0) continue;
                if (x_pos >= _w || y_pos >= _h) continue;
                if (c.a == 0f) continue;
                data[pos] = c;
                if (_use_mask && c.a > mask_alpha_treshold) mask[x_pos, y_pos] = mask_value;
            }
        }
    }

    /// <summary>
    /// Rotates the texture by rotation degrees around its centre and draws it with nearest-pixel
    /// sampling. The four corners are rotated first to get the destination bounding box. Each
    /// destination pixel is then mapped back by the opposite rotation and copied when it lands
    /// inside the source. With rotation 0 and a 10-pixel square at (x, y), the box runs x to x +
    /// 10; that last column maps to source column 10 and is skipped.
    /// </summary>
    public void DrawTransformedTexture2D(Texture2D t2d, int x, int y, float rotation, float scale, byte mask_value)
    {
        Color[] cols = t2d.GetPixels();
        int height = t2d.height, width = t2d.width;
        Color c;

        UnityEngine.Vector2[] vv = new UnityEngine.Vector2[4];

        float cos = Mathf.Cos(-rotation / 180f * Mathf.PI);
        float sin = Mathf.Sin(-rotation / 180f * Mathf.PI);

        int k = 0;
        vv[k++] = new Vector2(x + width/2 + Mathf.RoundToInt(cos * (-width/2) - sin * (-height / 2)),
                              y + height / 2 + Mathf.RoundToInt(sin * (-width / 2) + cos * (-height / 2)));
        vv[k++] = new Vector2(x + width / 2 + Mathf.RoundToInt(cos * width / 2f - sin * (-height / 2)),
                              y + height / 2 + Mathf.RoundToInt(sin * width / 2f + cos * (-height / 2)));
        vv[k++] = new Vector2(x + width / 2 + Mathf.RoundToInt(cos * width / 2f - sin * height / 2f),
                              y + height / 2 + Mathf.RoundToInt(sin * width / 2f + cos * height / 2f));
        vv[k++] = new Vector2(x + width / 2 + Mathf.RoundToInt(cos * (-width / 2) - sin * height / 2f),
                              y + height / 2 + Mathf.RoundToInt(sin * (-width / 2) + cos * height / 2f));

        int x_from = Mathf.Min(new int[] { (int)vv[0].x, (int)vv[1].x, (int)vv[2].x, (int)vv[3].x });
        int y_from = Mathf.Min(new int[] { (int)vv[0].y, (int)vv[1].y, (int)vv[2].y, (int)vv[3].y });
        int x_to = Mathf.Max(new int[] { (int)vv[0].x, (int)vv[1].x, (int)vv[2].x, (int)vv[3].x });
        int y_to = Mathf.Max(new int[] { (int)vv[0].y, (int)vv[1].y, (int)vv[2].y, (int)vv[3].y });

        cos = Mathf.Cos(rotation / 180f * Mathf.PI);
        sin = Mathf.Sin(rotation / 180f * Mathf.PI);
        // Integer halves: for odd sizes the centre rounds down, so width 11 gives hw 5.
        int hh = height / 2;
        int hw = width / 2;
     
        for (int y1 = y_from; y1 <= y_to; y1++)
        {
            int pos = y1 * _w + x_from - 1;
            int dy = y1 - y - hh;
            for (int x1 = x_from; x1 <= x_to; x1++)
            {
                pos++;
                int dx = x1 - x - hw;
                int x2 = Mathf.RoundToInt(cos * dx - sin * dy) + hw;
                int y2 = Mathf.RoundToInt(sin * dx + cos * dy) + hh;
                // Box pixels that map outside the source are skipped, so the box corners beyond
                // the rotated shape stay untouched.
                if (x2 < 0 || y2 < 0) continue;
                if (x2 >= width || y2 >= height) continue;
                c = cols[x2 + y2 * width];
                if (c.a == 0f) continue;
                data[pos] = c;
                if (_use_mask && c.a > mask_alpha_treshold) mask[x1,y1] = mask_value;
            }
        }
    }

    /// <summary>
    /// Tile counts round up: a 300-wide bitmap with tile_size 128 gives 3 columns. Tile (x, y)
    /// copies data rows from y * tile_size onward and sits at (x0 + x * tile_size, y0 + y *
    /// tile_size, z0).
    /// </summary>
    public void SliceAndPutOnScreen(GameObject prefab, int tile_size, int x0, int y0, int z0)
    {
        tiles_x = Mathf.CeilToInt(1f * _w / tile_size);
        tiles_y = Mathf.CeilToInt(1f * _h / tile_size);
        this.tile_size = tile_size;
        _x0 = x0;
        _y0 = y0;
        _z0 = z0;
        tile_prefab = prefab;

        tiles = new GameObject[tiles_x, tiles_y];
        tiles_need_update = new bool[tiles_x, tiles_y];
        tiles_tx = new Texture2D[tiles_x, tiles_y];

        // One buffer serves every tile; CreateTile copies it into a new texture with SetPixels
        // before the next tile overwrites it.
        Color[] a_pixel_data = new Color[tile_size * tile_size];

        for (int x = 0; x < tiles_x; x++)
        {
            for (int y = 0; y < tiles_y; y++)
            {
                tiles_need_update[x, y] = false;
                bool is_not_empty_tile = false;
                for (int i = 0; i < tile_size; i++)
                {
                    int tile_pos = tile_size * i;
                    int data_pos = x * tile_size + (y * tile_size + i) * _w;
                    for (int j = 0; j < tile_size; j++)
                    {
                        a_pixel_data[tile_pos++] = data[data_pos++];
                        // A tile is kept only if at least one copied pixel has nonzero alpha;
                        // fully transparent tiles get no object.
                        if (!is_not_empty_tile && a_pixel_data[tile_pos - 1].a != 0f) is_not_empty_tile = true;
                    }
                }
                if (is_not_empty_tile) CreateTile(x, y, a_pixel_data);
                else tiles[x, y] = null;
            }
        }
    }

    /// <summary>
    /// A null pixel array gives a tile of default colours, all zero and so fully transparent, ready
    /// for later drawing.
    /// </summary>
    protected void CreateTile(int x, int y, Color[] pixel_data)
    {
        if (pixel_data == null) pixel_data = new Color[tile_size * tile_size];

        GameObject inst = UnityEngine.Object.Instantiate(tile_prefab, new Vector3(_x0 + x * tile_size, _y0 + y * tile_size, _z0), Quaternion.Euler(Vector3.zero)) as GameObject;

        exSprite spr = inst.GetComponent<exSprite>();
        Texture2D tx2d = new Texture2D(tile_size, tile_size);
        tx2d.SetPixels(pixel_data);
        inst.GetComponent<Renderer>().material.mainTexture = tx2d;
        // Point filtering keeps tile pixels crisp; Apply uploads the initial pixels.
        tx2d.filterMode = FilterMode.Point;
        tx2d.Apply();
        tiles_tx[x, y] = tx2d;
        tiles[x, y] = inst;
    }

    /// <summary>
    /// Finds the tile by floor division: tile_size 128 and x 300 give tile 2 at local column 44.
    /// The change shows only after UpdateTiles. It also writes mask[x, y], so the bitmap needs a
    /// mask, and SliceAndPutOnScreen must have run first.
    /// </summary>
    public void DrawPixel(int x, int y, Color c, byte mask_value)
    {
        int x_pos = Mathf.FloorToInt(1f * x / tile_size);
        int y_pos = Mathf.FloorToInt(1f * y / tile_size);
        if (tiles_tx[x_pos, y_pos] == null) CreateTile(x_pos, y_pos, null);
        int x_tile_pos = x - x_pos * tile_size;
        int y_tile_pos = y - y_pos * tile_size;
        tiles_need_update[x_pos, y_pos] = true;
        tiles_tx[x_pos, y_pos].SetPixel(x_tile_pos, y_tile_pos, c);
        mask[x, y] = mask_value;
    }

    /// <summary>
    /// Draws ln pixels rightward from (x, y); an ln of zero or less draws nothing.
    /// </summary>
    public void DrawHorizontalLine(int x, int y, int ln, Color c, byte mask_value)
    {
        Texture2D tx2d = null;
        int x_pos, y_pos;
		int x_tile_pos = 0;
		int y_tile_pos = 0;

        while (ln > 0)
        {
            // The tile texture is looked up again whenever the run enters a new tile column.
            if (tx2d == null)
            {
                x_pos = Mathf.FloorToInt(1f * x / tile_size);
                y_pos = Mathf.FloorToInt(1f * y / tile_size);
                if (tiles_tx[x_pos, y_pos] == null) CreateTile(x_pos, y_pos, null);
                tx2d = tiles_tx[x_pos, y_pos];
                tiles_need_update[x_pos, y_pos] = true;
                x_tile_pos = x - x_pos * tile_size;
                y_tile_pos = y - y_pos * tile_size;
            }

            tx2d.SetPixel(x_tile_pos, y_tile_pos, c);
            mask[x, y] = mask_value;
            x++;

            x_tile_pos++;

            // At the tile's right edge the cached texture is dropped, so the next pixel resolves
            // the neighbouring tile.
            if (x_tile_pos >= tile_size) tx2d = null;
            ln--;
        }

    }
    /// <summary>
    /// Midpoint circle: f is the error term and ddF_x and ddF_y are its running increments. Each
    /// step moves x up by one and lowers y when f is non-negative, stopping once x reaches y. Each
    /// step covers eight symmetric octant points, plotted singly for an outline or joined into
    /// horizontal spans for a fill.
    /// </summary>
    public void DrawCircle(int x0, int y0, int radius, Color c, byte mask_value, bool do_fill)
    {
        int f = 1 - radius;
        int ddF_x = 1;
        int ddF_y = -2 * radius;
        int x = 0;
        int y = radius;

        // The fill starts with the middle row, 2 * radius pixels from x0 - radius.
        if (do_fill) DrawHorizontalLine(x0 - radius, y0, radius * 2, c, mask_value);
        else
        {
            DrawPixel(x0 + radius, y0, c, mask_value);
            DrawPixel(x0 - radius, y0, c, mask_value);
        }
        DrawPixel(x0, y0 + radius, c, mask_value);
        DrawPixel(x0, y0 - radius, c, mask_value);
        while (x < y)
        {
            if (f >= 0)
            {
                y--;
                ddF_y += 2;
                f += ddF_y;
            }
            x++;
            ddF_x += 2;
            f += ddF_x;
            if (do_fill)
            {
                DrawHorizontalLine(x0 - x, y0 + y, x * 2, c, mask_value);
                DrawHorizontalLine(x0 - x, y0 - y, x * 2, c, mask_value);
                DrawHorizontalLine(x0 - y, y0 + x, y * 2, c, mask_value);
                DrawHorizontalLine(x0 - y, y0 - x, y * 2, c, mask_value);
            }
            else
            {
                DrawPixel(x0 + x, y0 + y, c, mask_value);
                DrawPixel(x0 - x, y0 + y, c, mask_value);
                DrawPixel(x0 + x, y0 - y, c, mask_value);
                DrawPixel(x0 - x, y0 - y, c, mask_value);
                DrawPixel(x0 + y, y0 + x, c, mask_value);
                DrawPixel(x0 - y, y0 + x, c, mask_value);
                DrawPixel(x0 + y, y0 - x, c, mask_value);
                DrawPixel(x0 - y, y0 - x, c, mask_value);
            }
        }
    }


    /// <summary>
    /// Uploads only tiles marked dirty and clears every flag; call after a batch of pixel drawing.
    /// </summary>
    public void UpdateTiles()
    {
        for (int x = 0; x < tiles_x; x++)
        {
            for (int y = 0; y < tiles_y; y++)
            {
                if (tiles_need_update[x, y]) tiles_tx[x, y].Apply();
                tiles_need_update[x, y] = false;
            }
        }

    }

}
