using System;
using Microsoft.Xna.Framework;

/// <summary>
/// Spatial grid of items: NUM_CELLS x NUM_CELLS cells of CELL_SIZE units over [-mapRadius, -mapRadius + 400),
/// each cell a linked list of Units. Units hold coordinates shifted by mapRadius; cell ids are x + y * NUM_CELLS.
/// </summary>
public class Grid
{
    public const int NUM_CELLS = 20;
    public const float CELL_SIZE = 20f;
    public float mapRadius;
    private Unit[,] cells = new Unit[NUM_CELLS, NUM_CELLS];

    public Grid(float mapRadius)
    {
        this.mapRadius = mapRadius;
    }

    public void Add(Unit unit)
    {
        int x = (int)(unit.X / CELL_SIZE);
        int y = (int)(unit.Y / CELL_SIZE);
        unit.Prev = null;
        unit.Next = cells[x, y];
        cells[x, y] = unit;
        if (unit.Next != null)
        {
            unit.Next.Prev = unit;
        }
    }

    public void Remove(Unit unit)
    {
        Unlink(unit, (int)(unit.X / CELL_SIZE), (int)(unit.Y / CELL_SIZE));
    }

    public void Move(Unit unit, float x, float y)
    {
        int oldX = (int)(unit.X / CELL_SIZE);
        int oldY = (int)(unit.Y / CELL_SIZE);
        unit.X = x;
        unit.Y = y;
        if (oldX != (int)(x / CELL_SIZE) || oldY != (int)(y / CELL_SIZE))
        {
            Unlink(unit, oldX, oldY);
            Add(unit);
        }
    }

    private void Unlink(Unit unit, int x, int y)
    {
        if (unit.Prev != null)
        {
            unit.Prev.Next = unit.Next;
        }
        if (unit.Next != null)
        {
            unit.Next.Prev = unit.Prev;
        }
        if (cells[x, y] == unit)
        {
            cells[x, y] = unit.Next;
        }
        unit.Prev = null;
        unit.Next = null;
    }

    /// <summary>
    /// Cell id of a world position, or -1 off the grid.
    /// </summary>
    public int GetGridID(FVector2 pos)
    {
        int x = Cell(pos.X);
        int y = Cell(pos.Y);
        if (x < 0 || x >= NUM_CELLS || y < 0 || y >= NUM_CELLS)
        {
            return -1;
        }
        return x + y * NUM_CELLS;
    }

    public int GetGridX(int id)
    {
        return id % NUM_CELLS;
    }

    public int GetGridY(int id)
    {
        return id / NUM_CELLS;
    }

    private int Cell(float v)
    {
        return (int)Math.Floor((v + mapRadius) / CELL_SIZE);
    }

    /// <summary>
    /// Items of the 3x3 cells around a world position, at most buffer.Length.
    /// </summary>
    public int FastFindUnitByRect(ref FVector2 pos, TGServer.Item[] buffer)
    {
        int cx = Cell(pos.X);
        int cy = Cell(pos.Y);
        int count = 0;
        for (int x = Math.Max(cx - 1, 0); x <= Math.Min(cx + 1, NUM_CELLS - 1); x++)
        {
            for (int y = Math.Max(cy - 1, 0); y <= Math.Min(cy + 1, NUM_CELLS - 1); y++)
            {
                count = Collect(x, y, buffer, count);
            }
        }
        return count;
    }

    /// <summary>
    /// Items of the one cell (x, y), at most buffer.Length.
    /// </summary>
    public int FastFindUnitByRect(int x, int y, TGServer.Item[] buffer)
    {
        return Collect(x, y, buffer, 0);
    }

    private int Collect(int x, int y, TGServer.Item[] buffer, int count)
    {
        for (Unit u = cells[x, y]; u != null && count < buffer.Length; u = u.Next)
        {
            buffer[count++] = u.UserData;
        }
        return count;
    }
}
