/*
 * Grid item whose row and column are read-only outside SetRowAndColumn.
 */
using UnityEngine;

public interface IGridItem {
    int Row { get;}
    int Column { get;}
    void SetRowAndColumn(int row, int column);
}
