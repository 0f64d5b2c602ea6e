/*
 * Stores values in a resizable two-dimensional array indexed column first, with rows counted
 * downward. Each resize, crop, merge, flip or rotate builds a new array, copies the surviving
 * cells into their new positions and then swaps it in, so any new cells hold default(T).
 * GridPosition addresses cells and converts to and from Unity vectors with the row negated, so
 * later rows lie toward negative y.
 */
using UnityEngine;

namespace Utils.Data {
    [System.Serializable]
    public class Grid<T> {
        // ========== Fields ===========

        [SerializeField]
        private T[,] cells;


        // ========== Class Constructors ==========

        public Grid() : this( 0, 0 ) { }

        public Grid( int columns, int rows ) {
            cells = new T[ columns, rows ];
        }

        /// <summary>
        /// Shares the original's array rather than copying it, so indexer writes on either grid
        /// show in both until one of them resizes and swaps in a new array.
        /// </summary>
        public Grid( Grid<T> original ) {
            cells = original.cells;
        }


        // ========== Properties ===========

        public T this[ int column, int row ] {
            // Column comes first; coordinates outside the grid throw IndexOutOfRangeException, so
            // call IsInsideBounds first when unsure.
            get { return cells[ column, row ]; }
            set { cells[ column, row ] = value; }
        }

        public T this[ GridPosition gridPosition ] {
            get { return cells[ gridPosition.Column, gridPosition.Row ]; }
            set { cells[ gridPosition.Column, gridPosition.Row ] = value; }
        }

        public int Columns { get { return cells.GetLength( 0 ); } }

        public int Rows { get { return cells.GetLength( 1 ); } }


        // =========== Methods ============

        public void AddRow( int amount = 1, bool inFront = false ) {
            // New rows hold default(T). With inFront each old row moves down by amount: adding 1
            // row in front of 2 puts old rows 0 and 1 at 1 and 2 and leaves row 0 empty.
            T[ , ] newCells = new T[ Columns, Rows + amount ];
            for ( int c = 0; c < Columns; c++ ) {
                for ( int r = 0; r < Rows; r++ ) {
                    newCells[ c, ( inFront ) ? r + amount : r ]
                    = cells[ c, r ];
                }
            }
            cells = newCells;
        }

        public void AddColumn( int amount = 1, bool inFront = false ) {
            T[ , ] newCells = new T[ Columns + amount, Rows ];
            for ( int c = 0; c < Columns; c++ ) {
                for ( int r = 0; r < Rows; r++ ) {
                    newCells[ ( inFront ) ? c + amount : c, r ]
                    = cells[ c, r ];
                }
            }
            cells = newCells;
        }

        public void RemoveRow( int amount = 1, bool inFront = false ) {
            // Drops amount rows from the end, or from the start when inFront, where new row r
            // reads old row r + amount. amount must not exceed Rows, or creating the array throws.
            T[ , ] newCells = new T[ Columns, Rows - amount ];
            for ( int c = 0; c < Columns; c++ ) {
                for ( int r = 0; r < Rows - amount; r++ ) {
                    newCells[ c, r ]
                    = cells[ c, ( inFront ) ? r + amount : r ];
                }
            }
            cells = newCells;
        }

        public void RemoveColumn( int amount = 1, bool inFront = false ) {
            T[ , ] newCells = new T[ Columns - amount, Rows ];
            for ( int c = 0; c < Columns - amount; c++ ) {
                for ( int r = 0; r < Rows; r++ ) {
                    newCells[ c, r ]
                    = cells[ ( inFront ) ? c + amount : c, r ];
                }
            }
            cells = newCells;
        }

        public void RemoveRowAtIndex( int index ) {
            // Rows before index keep their place and later rows shift up by one: with 3 rows and
            // index 1, new rows 0 and 1 read old rows 0 and 2. An index at or past the last row
            // drops the last row.
            int newRows = Rows - 1;
            T[ , ] newCells = new T[ Columns, newRows ];
            for ( int c = 0; c < Columns; c++ ) {
                for ( int r = 0; r < newRows; r++ ) {
                    newCells[ c, r ]
                    = cells[ c, ( r < index ) ? r : r + 1 ];
                }
            }
            cells = newCells;
        }

        public void RemoveColumnAtIndex( int index ) {
            // Column counterpart of RemoveRowAtIndex, with the same shift and the same result for
            // an index at or past the end.
            int newColumns = Columns - 1;
            T[ , ] newCells = new T[ newColumns, Rows ];
            for ( int c = 0; c < newColumns; c++ ) {
                for ( int r = 0; r < Rows; r++ ) {
                    newCells[ c, r ]
                    = cells[ ( c < index ) ? c : c + 1, r ];
                }
            }
            cells = newCells;
        }

        /// <summary>
        /// Places another grid with its top-left cell at (column, row) and grows this grid to fit.
        /// A positive offset grows the size only when needed: 3 columns, column 2 and 2 incoming
        /// columns give 4. A negative offset shifts the existing cells right by its size and puts
        /// the incoming grid at 0: 3 columns and column -2 give 5, with the old cells in columns 2
        /// to 4.
        /// </summary>
        public void Add( Grid<T> grid, int column, int row, bool overrideExisting = true ) {
            int newColumns, newRows, _c0, _r0;

            if ( column >= 0 ) {
                _c0 = 0;
                newColumns = ( Columns <= column + grid.Columns )
                        ? column + grid.Columns : Columns;
            } else {
                _c0 = Mathf.Abs( column );
                newColumns = Columns + _c0;
                column = 0;
            }

            if ( row >= 0 ) {
                _r0 = 0;
                newRows = ( Rows <= row + grid.Rows )
                        ? row + grid.Rows : Rows;
            } else {
                _r0 = Mathf.Abs( row );
                newRows = Rows + _r0;
                row = 0;
            }

            T[ , ] newCells = new T[ newColumns, newRows ];

            // Where both grids cover a cell, overrideExisting picks the incoming value, otherwise
            // the existing one; cells covered by neither stay default(T).
            if ( overrideExisting ) {
                for ( int c = 0; c < newColumns; c++ ) {
                    for ( int r = 0; r < newRows; r++ ) {
                        if ( c >= column && c < column + grid.Columns && r >= row && r < row + grid.Rows )
                            newCells[ c, r ] = grid[ c - column, r - row ];
                        else if ( c >= _c0 && c < _c0 + Columns && r >= _r0 && r < _r0 + Rows )
                            newCells[ c, r ] = cells[ c - _c0, r - _r0 ];
                    }
                }
            } else {
                for ( int c = 0; c < newColumns; c++ ) {
                    for ( int r = 0; r < newRows; r++ ) {
                        if ( c >= _c0 && c < _c0 + Columns && r >= _r0 && r < _r0 + Rows )
                            newCells[ c, r ] = cells[ c - _c0, r - _r0 ];
                        else if ( c >= column && c < column + grid.Columns && r >= row && r < row + grid.Rows )
                            newCells[ c, r ] = grid[ c - column, r - row ];
                    }
                }
            }
            cells = newCells;
        }

        public bool Contains( T obj ) {
            for ( int c = 0; c < Columns; c++ ) {
                for ( int r = 0; r < Rows; r++ ) {
                    if ( object.Equals( cells[ c, r ], obj ) )
                        return true;
                }
            }
            return false;
        }

        public bool IsInsideBounds( int column, int row ) {
            return column >= 0 && column < cells.GetLength( 0 )
                && row >= 0 && row < cells.GetLength( 1 );
        }

        public bool IsInsideBounds( GridPosition gridPosition ) {
            return IsInsideBounds( gridPosition.Column, gridPosition.Row );
        }

        /// <summary>
        /// Crops to the smallest box holding every non-null cell. If all cells are null, r0 runs to
        /// Rows and rN to -1, so the size clamps to zero and the grid becomes 0 by 0. For a
        /// non-nullable value type T no cell equals null, so a grid that has cells keeps its full
        /// size.
        /// </summary>
        public void Trim() {
            int r0 = 0;
            for ( ; r0 < Rows; r0++ ) {
                if ( IsNotEmpty( true, r0 ) )
                    break;
            }
            int rN = Rows - 1;
            for ( ; rN >= 0; rN-- ) {
                if ( IsNotEmpty( true, rN ) )
                    break;
            }
            int c0 = 0;
            for ( ; c0 < Columns; c0++ ) {
                if ( IsNotEmpty( false, c0 ) )
                    break;
            }
            int cN = Columns - 1;
            for ( ; cN >= 0; cN-- ) {
                if ( IsNotEmpty( false, cN ) )
                    break;
            }
            T[ , ] newCells = new T[ Mathf.Max( 0, cN - c0 + 1 ), Mathf.Max( 0, rN - r0 + 1 ) ];
            for ( int c = c0; c <= cN; c++ ) {
                for ( int r = r0; r <= rN; r++ ) {
                    newCells[ c - c0, r - r0 ] = cells[ c, r ];
                }
            }
            cells = newCells;
        }

        private bool IsNotEmpty( bool row, int index ) {
            // With row true, index names a row and the loop scans across the columns; otherwise it
            // scans down a column.
            for ( int i = 0; ( row ) ? i < Columns : i < Rows; i++ ) {
                if ( cells[ ( row ) ? i : index, ( row ) ? index : i ] != null )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// horizontal mirrors the columns and vertical mirrors the rows; setting both gives the
        /// same result as Rotate(2).
        /// </summary>
        public void Flip( bool horizontal, bool vertical ) {
            T[ , ] newCells = new T[ Columns, Rows ];
            for ( int c = 0; c < Columns; c++ ) {
                for ( int r = 0; r < Rows; r++ ) {
                    newCells[ c, r ] = cells[
                        ( !horizontal ) ? c : Columns - c - 1,
                        ( !vertical ) ? r : Rows - r - 1 ];
                }
            }
            cells = newCells;
        }

        public void Rotate( int amount ) {
            // Brings amount into 0 to 3 in steps of four, so -1 becomes 3 and 5 becomes 1; odd
            // turns swap the column and row counts.
            for ( ; amount < 0; amount += 4 ) { }
            for ( ; amount > 3; amount -= 4 ) { }
            if ( amount == 0 )
                return;
            T[ , ] newCells = null;
            if ( amount % 2 == 0 )
                newCells = new T[ Columns, Rows ];
            else
                newCells = new T[ Rows, Columns ];
            for ( int c = 0; c < Columns; c++ ) {
                for ( int r = 0; r < Rows; r++ ) {
                    // A quarter turn clockwise with rows running downward: cell (c, r) goes to
                    // (Rows - r - 1, c), so in a grid of 2 columns by 3 rows, cell (0, 0) lands at
                    // (2, 0), the top-right of the new 3 by 2 grid. Amount 3 turns the other way.
                    if ( amount == 1 )
                        newCells[ Rows - r - 1, c ] = cells[ c, r ];
                    if ( amount == 2 )
                        newCells[ Columns - c - 1, Rows - r - 1 ] = cells[ c, r ];
                    if ( amount == 3 )
                        newCells[ r, Columns - c - 1 ] = cells[ c, r ];
                }
            }
            cells = newCells;
        }
    }

    public struct GridPosition {
        public int Column;
        public int Row;

        public GridPosition( int column, int row ) {
            Column = column;
            Row = row;
        }

        public static bool operator ==( GridPosition x, GridPosition y ) {
            return ( x.Column == y.Column ) && ( x.Row == y.Row );
        }

        public static bool operator !=( GridPosition x, GridPosition y ) {
            return !( x == y );
        }

        public static GridPosition operator +( GridPosition x, GridPosition y ) {
            return new GridPosition( x.Column + y.Column, x.Row + y.Row );
        }

        public static GridPosition operator -( GridPosition x, GridPosition y ) {
            return new GridPosition( x.Column - y.Column, x.Row - y.Row );
        }

        /// <summary>
        /// Casting null or a value that is not a GridPosition throws, and the catch turns that into
        /// false.
        /// </summary>
        public override bool Equals( object o ) {
            try {
                return this == (GridPosition)o;
            } catch {
                return false;
            }
        }

        public override int GetHashCode() {
            // Equal positions give equal hashes. The value is Column * (Row + 1), so (2, 3) gives
            // 8 and every position in column 0 gives 0.
            return Column * Row + Column;
        }

        /// <summary>
        /// The row is negated, so rows run toward negative y: (2, 3) becomes (2, -3). Converting
        /// back casts each component to int, truncating toward zero, so (1.7, -2.9) becomes (1, 2).
        /// </summary>
        public static implicit operator Vector2( GridPosition gridPosition ) {
            return new Vector2( (float)gridPosition.Column, (float)-gridPosition.Row );
        }

        public static implicit operator GridPosition( Vector2 vector ) {
            return new GridPosition( (int)vector.x, (int)-vector.y );
        }

        public static implicit operator Vector3( GridPosition gridPosition ) {
            return new Vector3( (float)gridPosition.Column, (float)-gridPosition.Row );
        }

        public static implicit operator GridPosition( Vector3 vector ) {
            return new GridPosition( (int)vector.x, (int)-vector.y );
        }
    }
}
