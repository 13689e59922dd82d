/*
 * Keeps a pixel buffer and an optional per-pixel mask grid, fills them by stamping textures
 * (copied as they are, or rotated and scaled), then cuts the buffer into square tiles that are
 * spawned as textured prefab instances. After slicing, the pixel, line and circle methods write
 * straight into the tile textures and the mask. They create blank tiles on demand, flag them dirty
 * and leave data unchanged. UpdateTiles then uploads only the flagged tiles. SliceAndPutOnScreen
 * must run before those calls, because they rely on tile_size and the tile arrays it sets up.
 */
using System;
using UnityEngine;

[Serializable]
public class GJBitmap
{
    /// <summary>
    /// Row-major pixels with index y * width + x, so pixel (3, 2) in a 10-wide bitmap is entry 23.
    /// </summary>
    public Color[] data;
    /// <summary>
    /// Indexed [x, y]; it is allocated and written only when use_mask was passed as true.
    /// </summary>
    public byte[,] mask;
    protected int _w;
    protected int _h;
    protected bool _use_mask;
    /// <summary>
    /// A pixel must have alpha strictly above this value to write the mask. At 0 every drawn pixel
    /// does, because fully transparent pixels are skipped before this test.
    /// </summary>
    public float mask_alpha_treshold = 0;

    protected GameObject[,] tiles;
    protected Texture2D[,] tiles_tx;
    /// <summary>
    /// Dirty flags per tile, set by the drawing methods and cleared by UpdateTiles once the texture
    /// has been applied.
    /// </summary>
    protected bool[,] tiles_need_update;
    protected int tiles_x;
    protected int tiles_y;
    protected int tile_size;
    protected int _x0;
    protected int _y0;
    protected int _z0;
    protected GameObject tile_prefab;


    public GJBitmap(int width, int height, bool use_mask)
    {
        _w = width;
        _h = height;
        _use_mask = use_mask;

        data = new Color[width * height];

        if (_use_mask)
            mask = new byte[width, height];
    }

    public virtual void DrawTexture2D(Texture2D t2d, int x0, int y0, byte mask_value)
    {
        Color[] t2d_data = t2d.GetPixels();

        int dbi;
        Color pix;

        for (int y = 0; y < t2d.height; y++)
        {

            // dbi and di start one before the row so that the pre-increment at the top of the
            // inner loop lands on column 0. Both must advance even for skipped pixels to stay
            // aligned.
            dbi = y * t2d.width - 1;
            int y1 = y0 + y;
            int di = y1 * _w + x0 - 1;

            for (int x = 0; x < t2d.width; x++)
            {
                di++;
                dbi++;

                int x1 = x0 + x;

                // Clipped pixels and fully transparent pixels are skipped, so alpha 0 leaves the
                // buffer as it was instead of erasing it.
                if (x1 < 0 || y1 < 0 || x1 >= _w || y1 >= _h)
                    continue;

                pix = t2d_data[dbi];
                if (pix.a == 0)
                    continue;

                data[di] = pix;

                if (_use_mask && pix.a > mask_alpha_treshold)
                    mask[x1, y1] = mask_value;
            }

        }
    }

    public virtual void DrawTransformedTexture2D(Texture2D t2d, int x, int y, float rotation, float scale, byte mask_value)
    {
        Color[] t2d_data = t2d.GetPixels();

        // Forward rotation by the negative angle, converted from degrees and multiplied by scale,
        // used only to find the bounding box.
        float r = Mathf.Cos(-rotation / 180 * Mathf.PI) * scale;
        float s = Mathf.Sin(-rotation / 180 * Mathf.PI) * scale;

        // The four corners are rotated about the texture centre by the negative angle and scaled to
        // find the destination bounding box; integer halves mean an odd width of 5 uses a centre
        // of 2.
        int nx1 = (int)(x + t2d.width / 2 + Mathf.Round(r * (-t2d.width / 2) - s * (-t2d.height / 2))); //LT
        int ny1 = (int)(y + t2d.height / 2 + Mathf.Round(s * (-t2d.width / 2) + r * (-t2d.height / 2)));

        int nx2 = (int)(x + t2d.width / 2 + Mathf.Round(r * t2d.width / 2 - s * (-t2d.height / 2))); //RT
        int ny2 = (int)(y + t2d.height / 2 + Mathf.Round(s * t2d.width / 2 + r * (-t2d.height / 2)));

        int nx3 = (int)(x + t2d.width / 2 + Mathf.Round(r * t2d.width / 2 - s * t2d.height / 2)); // RB
        int ny3 = (int)(y + t2d.height / 2 + Mathf.Round(s * t2d.width / 2 + r * t2d.height / 2));

        int nx4 = (int)(x + t2d.width / 2 + Mathf.Round(r * (-t2d.width / 2) - s * t2d.height / 2)); //LB
        int ny4 = (int)(y + t2d.height / 2 + Mathf.Round(s * (-t2d.width / 2) + r * t2d.height / 2));

        int minx = Mathf.Min(nx1, nx2, nx3, nx4);
        int miny = Mathf.Min(ny1, ny2, ny3, ny4);
        int maxx = Mathf.Max(nx1, nx2, nx3, nx4);
        int maxy = Mathf.Max(ny1, ny2, ny3, ny4);

        // Inside the loop each destination pixel is mapped back into the texture with the opposite
        // rotation and scale, so every covered pixel is sampled once and no holes appear.
        r = Mathf.Cos(rotation / 180 * Mathf.PI) / scale;
        s = Mathf.Sin(rotation / 180 * Mathf.PI) / scale;


        int dby, dbx, y0, x0;

        int hh = t2d.height / 2;
        int hw = t2d.width / 2;

        for (int y1 = miny; y1 <= maxy; y1++)
        {
            int di = y1 * _w + minx - 1;
            y0 = y1 - y - hh;

            for (int x1 = minx; x1 <= maxx; x1++)
            {
                di++;
                x0 = x1 - x - hw;

                // Source coordinates are rounded to the nearest texel, with no filtering. Box
                // pixels that map outside the texture are skipped, so the corners of the box keep
                // their old contents.
                dbx = (int)(Mathf.Round(r * x0 - s * y0) + hw);
                dby = (int)(Mathf.Round(s * x0 + r * y0) + hh);

                if (dbx < 0 || dby < 0 || dbx >= t2d.width || dby >= t2d.height)
                    continue;

                Color col = t2d_data[dbx + dby * t2d.width];

                Color pix = col;
                if (pix.a == 0)
                    continue;

                data[di] = pix;

                if (_use_mask && pix.a > mask_alpha_treshold)
                    mask[x1, y1] = mask_value;
            }

        }
    }

    public virtual void DrawGUIElement(SOLRADORElement e)
    {
        Texture2D t2d = e.texture as Texture2D;

        // Element offsets count from the top while buffer rows count from the bottom: with height
        // 480, spacing_vert 10 and a 64-high texture, the stamp starts at row 406. Near-identity
        // transforms take the cheaper direct copy.
        if (Mathf.Approximately(e.rotation, 0) && Mathf.Approximately(e.scale, 1))
            DrawTexture2D(t2d, (int)e.spacing_hor, (int)(_h - e.spacing_vert - t2d.height), (byte)e.type);
        else
            DrawTransformedTexture2D(t2d, (int)e.spacing_hor, (int)(_h - e.spacing_vert - t2d.height), e.rotation, e.scale, (byte)e.type);

    }

    public virtual void SliceAndPutOnScreen(GameObject prefab, int tile_size, int x0, int y0, int z0)
    {
        // Tile counts round up: width 1000 with tile_size 256 gives 4 columns, the last holding
        // 232 real pixels.
        tiles_x = (int)Mathf.Ceil(1f * _w / tile_size);
        tiles_y = (int)Mathf.Ceil(1f * _h / tile_size);
        this.tile_size = tile_size;
        this._x0 = x0;
        this._y0 = y0;
        this._z0 = z0;
        this.tile_prefab = prefab;

        tiles = new GameObject[tiles_x, tiles_y];
        tiles_need_update = new bool[tiles_x, tiles_y];
        tiles_tx = new Texture2D[tiles_x, tiles_y];

        // One buffer is reused for every tile. CreateTile copies it into a new texture with
        // SetPixels, so overwriting it for the next tile does not disturb earlier tiles.
        Color[] tmp = new Color[tile_size * tile_size];

        for (int tx = 0; tx < this.tiles_x; tx++)
        {
            for (int ty = 0; ty < this.tiles_y; ty++)
            {
                tiles_need_update[tx, ty] = false;
                bool notempty = false;
                for (int y = 0; y < tile_size; y++)
                {
                    int ii = tile_size * y;
                    // bi walks row y of tile (tx, ty) in data; the part of the last tiles that
                    // lies past the bitmap's width or height is left transparent.
                    int bi = (tx * tile_size) + ((ty * tile_size + y) * _w);


                    for (int i = 0; i < tile_size; i++)
                    {
                        tmp[ii++] = (tx * tile_size + i < _w && ty * tile_size + y < _h) ? data[bi++] : new Color(0, 0, 0, 0);
                        if (!notempty && tmp[ii - 1].a != 0)
                            notempty = true;
                    }

                }
                // A tile with no visible pixel gets no object and leaves its tiles_tx entry null,
                // which lets the drawing methods create it later.
                if (notempty)
                    this.CreateTile(tx, ty, tmp);
                else
                    tiles[tx, ty] = null;
            }
        }

    }

    protected virtual void CreateTile(int x, int y, Color[] pixel_data)
    {

        // The default Color is all zero, so a null input yields a fully transparent tile.
        if (pixel_data == null)
            pixel_data = new Color[tile_size * tile_size];

        // Tile positions step by tile_size per tile index from the origin given to
        // SliceAndPutOnScreen.
        GameObject go = (GameObject)GameObject.Instantiate(tile_prefab, new Vector3(_x0 + x * tile_size, _y0 + y * tile_size, _z0), Quaternion.Euler(Vector3.zero));
        exSprite sprite = (go.GetComponent("exSprite") as exSprite);

        Texture2D t2d = new Texture2D(tile_size, tile_size);

        t2d.SetPixels(pixel_data);
        go.renderer.material.mainTexture = t2d;
        t2d.filterMode = FilterMode.Point;
        // Apply uploads the pixels now. Later edits go through SetPixel and need UpdateTiles to
        // become visible.
        t2d.Apply();

        tiles_tx[x, y] = t2d;
        tiles[x, y] = go;
    }

    public virtual void DrawPixel(int x, int y, Color c, byte mask_value)
    {
        // Floor division picks the tile: with tile_size 256, x = 600 gives tile 2 and local column
        // 88.
        int xt = (int)Mathf.Floor(1f * x / tile_size);
        int yt = (int)Mathf.Floor(1f  * y / tile_size);

        if (tiles_tx[xt, yt] == null)
            CreateTile(xt, yt, null);

        int xp = x - xt * tile_size;
        int yp = y - yt * tile_size;

        // The pixel only becomes visible after UpdateTiles applies this flagged texture.
        tiles_need_update[xt, yt] = true;
        tiles_tx[xt, yt].SetPixel(xp, yp, c);

        if (_use_mask)
            mask[x, y] = mask_value;

    }

    public virtual void DrawHorizontalLine(int x, int y, int ln, Color c, byte mask_value)
    {
        Texture2D t2d = null;

        int xt = 0, yt = 0;
        int xp = 0, yp = 0;

        for (; ln > 0; ln--)
        {

            // The tile lookup is cached and redone only after xp runs past the tile edge, so a
            // 300-pixel line from x = 0 with tile_size 256 looks up two tiles. A non-positive ln
            // draws nothing.
            if (t2d == null)
            {
                xt = (int)Mathf.Floor(1f * x / tile_size);
                yt = (int)Mathf.Floor(1f  * y / tile_size);

                if (tiles_tx[xt, yt] == null)
                    CreateTile(xt, yt, null);

                t2d = tiles_tx[xt, yt];

                tiles_need_update[xt, yt] = true;


                xp = x - xt * tile_size;
                yp = y - yt * tile_size;


            }

            t2d.SetPixel(xp, yp, c);

            if (_use_mask)
                mask[x, y] = mask_value;
            x++;
            xp++;

            if (xp >= tile_size)
                t2d = null;

        }
    }

	public virtual void DrawCircle(int x0, int y0, int radius, Color c, byte mask_value, bool do_fill)
    {
      // Midpoint circle: f is the decision value and ddF_x and ddF_y are its step increments. x
      // climbs from 0 while y drops from radius until they meet, and each step covers one point
      // per octant.
      int f = 1 - radius;
      int ddF_x = 1;
      int ddF_y = -2 * radius;
      int x = 0;
      int y = radius;

      // The four axis points are drawn first because the loop never yields x = 0. When filling,
      // the middle row replaces the left and right points.
      if (do_fill)
        DrawHorizontalLine(x0 - radius, y0, radius * 2, c, mask_value);
      else
      {
        DrawPixel(x0 + radius, y0, c, mask_value);
        DrawPixel(x0 - radius, y0, c, mask_value);
      }
      DrawPixel(x0, y0 + radius, c, mask_value);
      DrawPixel(x0, y0 - radius, c, mask_value);
     
      while(x < y) 
      {
        // Radius 1 trace: f starts at 0, so y drops to 0 and x rises to 1, drawing (x0 ± 1, y0)
        // and (x0, y0 ± 1) and ending the loop.
        if(f >= 0) 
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
          // Filled mode draws spans between mirrored octant points instead of plotting them,
          // covering the disc row by row. A row is drawn again whenever y does not change between
          // steps.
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

    public virtual void UpdateTiles()
    {
        for (int x = 0; x < tiles_x; x++)
            for (int y = 0; y < tiles_y; y++)
            {
                // Flags are cleared for every tile, so each batch of edits is uploaded once.
                if (tiles_need_update[x, y])
                    tiles_tx[x, y].Apply();
                tiles_need_update[x, y] = false;
            }
    }



}
