/*
 * Models a 9x9 Sudoku grid, solves it and builds random puzzles. Field holds 0 for an empty cell
 * and 1 to 9 otherwise. Field_Allowed[x][y][n] tells whether n+1 may still go in a cell, and the
 * three HasNumber tables record which numbers each row, column and 3x3 box already holds; the
 * properties allocate these tables lazily. SolveField rebuilds the tables from Field, places
 * numbers by single-placement rules and otherwise tries each candidate of one cell on copies,
 * while SetNumber keeps the tables in step. CreateNewSudoku places random clues and lets
 * CompleteSudoku add more until the solver reports one solution.
 */
using System;

namespace SudokuGame
{
	public class Sudoku
	{
		private byte[][] m_Field;
		/// <summary>
		/// Candidate table: [x][y][n] is true while n+1 may still be placed at cell (x,y); a filled
		/// cell has all nine entries false after it is calculated or set.
		/// </summary>
		private bool[][][] m_Field_Allowed;
		private bool[][] m_RowHasNumber;
		private bool[][] m_ColumnHasNumber;
		/// <summary>
		/// Indexed by first coordinate / 3, second coordinate / 3, then number minus one, so cell
		/// (4,7) holding 5 sets [1][2][4].
		/// </summary>
		private bool[][][] m_BoxHasNumber;

		public byte[][] Field { get { return m_Field; } }

		public bool[][][] Field_Allowed
		{
			get 
			{ 
				if (m_Field_Allowed == null) InitAllowedField();
				return m_Field_Allowed; 
			}
		}

		public bool[][] RowHasNumber
		{
			get
			{
				if (m_RowHasNumber == null) InitRowHasNumber();
				return m_RowHasNumber;
			}
		}

		public bool[][] ColumnHasNumber
		{
			get
			{
				if (m_ColumnHasNumber == null) InitColumnHasNumber();
				return m_ColumnHasNumber;
			}
		}

		public bool[][][] BoxHasNumber
		{
			get
			{
				if (m_BoxHasNumber == null) InitBoxHasNumber();
				return m_BoxHasNumber;
			}
		}

		private string GetFieldValue(int i, int j) { return (Field[i][j] > 0)?string.Format("{0}",Field[i][j]):" "; }

		/// <summary> Copy Field data from a sudoku to another. </summary>
		/// <param name="S">Sudoku to copy.</param>
		private void CopyField(Sudoku S) 
		{ 
			for (int i = 0 ; i < 9 ; i++)
			{
				for (int j = 0 ; j < 9 ; j++)
					this.Field[i][j] = S.Field[i][j];
			}
		}

		/// <summary> Copy calculated data from a sudoku to another. </summary>
		/// <param name="S">Sudoku to copy.</param>
		private void CopyData(Sudoku S) 
		{
			for (int i = 0 ; i < 9 ; i++)
			{
				for (int j = 0 ; j < 9 ; j++)
				{
					for (int k = 0 ; k < 9 ; k++)
						this.Field_Allowed[i][j][k] = S.Field_Allowed[i][j][k];
					this.ColumnHasNumber[i][j] = S.ColumnHasNumber[i][j];
					this.RowHasNumber[i][j] = S.RowHasNumber[i][j];
					this.BoxHasNumber[i/3][i%3][j] = S.BoxHasNumber[i/3][i%3][j];
				}
			}
		}

		public Sudoku() { Initialize(); }

		/// <summary>
		/// Copies the grid and all tables element by element into this object's own arrays, so the
		/// copy can be filled without changing S.
		/// </summary>
		public Sudoku(Sudoku S) : this()
		{
			CopyField(S);
			CopyData(S);
		}

		#region Initialization

		private void Initialize()
		{
			m_Field = new byte[9][];
			for(int i = 0 ; i < 9 ; i++)
			{
				m_Field[i] = new byte[9];
				for(int j = 0 ; j < 9 ; j++)
					m_Field[i][j] = 0;
			}
		}

		private void InitAllowedField()
		{
			m_Field_Allowed = new bool[9][][];
			for (int i = 0 ; i < 9 ; i++)
			{
				m_Field_Allowed[i] = new bool[9][];
				for (int j = 0 ; j < 9 ; j++)
				{
					m_Field_Allowed[i][j] = new bool[9];
					for (int k = 0 ; k < 9 ; k++)
						m_Field_Allowed[i][j][k] = true;
				}
			}
		}
		
		private void InitRowHasNumber()
		{
			m_RowHasNumber = new bool[9][];
			for (int i = 0 ; i < 9 ; i++)
			{
				m_RowHasNumber[i] = new bool[9];
				for (int j = 0 ; j < 9 ; j++)
					m_RowHasNumber[i][j] = false;
			}
		}

		private void InitColumnHasNumber()
		{
			m_ColumnHasNumber = new bool[9][];
			for (int i = 0 ; i < 9 ; i++)
			{
				m_ColumnHasNumber[i] = new bool[9];
				for (int j = 0 ; j < 9 ; j++)
					m_ColumnHasNumber[i][j] = false;
			}
		}

		private void InitBoxHasNumber()
		{
			m_BoxHasNumber = new bool[3][][];
			for (int i = 0 ; i < 3 ; i++)
			{
				m_BoxHasNumber[i] = new bool[3][];
				for (int j = 0 ; j < 3 ; j++)
				{
					m_BoxHasNumber[i][j] = new bool[9];
					for (int k = 0 ; k < 9 ; k++)
						m_BoxHasNumber[i][j][k] = false;
				}
			}
		}
		
		#endregion

		#region Calculation

		/// <summary>
		/// Calculate the allowed field for the hole field.
		/// </summary>
		public void CalculateAllowedField()
		{
			//Enumerate all cells
			for (int i = 0 ; i < 9 ; i++)
			{
				for (int j = 0 ; j < 9 ; j++)
					CalculateAllowedCell(i,j);
			}
		}

		/// <summary>
		/// Calculate the allowed for the specified cell.
		/// </summary>
		/// <param name="x">Row of specific cell.</param>
		/// <param name="y">Column od specific cell.</param>
		public void CalculateAllowedCell(int x, int y)
		{
			if (Field[x][y] > 0) 
			{
				for (int i = 0 ; i < 9 ; i++)
					Field_Allowed[x][y][i] = false;
			}
			else
			{
				for (int i = 0 ; i < 9 ; i++)
					CalculateAllowedCellNumber(x,y,i);
			}
		}

		/// <summary>
		/// Calculate the allows for a specified cell and a specified number.
		/// </summary>
		/// <param name="x">Row of specific cell.</param>
		/// <param name="y">Column od specific cell.</param>
		/// <param name="n">Number to be tested.</param>
		public void CalculateAllowedCellNumber(int x, int y, int n)
		{
			// Starts as allowed and turns false at the first equal value in the row, column or
			// box; n is zero-based, so n=4 tests for the digit 5.
			Field_Allowed[x][y][n] = true;
			//Check the horizontal line
			for (int i = 0 ; i < 9 ; i++)
			{
				if (Field[x][i] == n+1) 
				{
					Field_Allowed[x][y][n] = false;
					return;
				}
			}
			//Check the vertical line
			for (int i = 0 ; i < 9 ; i++)
			{
				if (Field[i][y] == n+1)
				{
					Field_Allowed[x][y][n] = false;
					return;
				}
			}
			//Check the 3x3-box
			for (int i = 0 ; i < 3 ; i++)
			{
				for (int j = 0 ; j < 3 ; j++)
					if (Field[(x/3)*3+i][(y/3)*3+j] == n+1)
					{
						Field_Allowed[x][y][n] = false;
						return;
					}
			}
		}

		/// <summary>
		/// Calculate the "RowHasNumber" and "ColumnHasNumber"-Arrays.
		/// </summary>
		public void CalculateRowsAndColumns()
		{
			// Only sets flags to true and never clears them, so the result matches Field only when
			// the tables held no true entries for numbers that are not in Field.
			for (int i = 0 ; i < 9 ; i++)
			{
				for (int j = 0 ; j < 9 ; j++)
				{
					if (Field[i][j] > 0)
					{
						RowHasNumber[i][Field[i][j]-1] = true;
						ColumnHasNumber[j][Field[i][j]-1] = true;
						BoxHasNumber[i / 3][j / 3][Field[i][j]-1] = true;
					}
				}
			}
		}

		#endregion


		/// <summary>
		/// Solve the sudoku.
		/// </summary>
		/// <returns>
		///		<list type="">
		///			<item><term>1</term><description>Success.</description></item>
		///			<item><term>0</term><description>Success, but not unambiguously.</description></item>
		///			<item><term>-1</term><description>Failed.</description></item>
		///		</list>
		/// </returns>
		public int SolveField()
		{
			// Candidates and flags are rebuilt from Field first, so values written straight into
			// Field are taken into account; SolveField(int) uses the tables as they stand.
			CalculateAllowedField();
			CalculateRowsAndColumns();
			return SolveField(0);
		}

		private int InternalSolveField() { return SolveField(0); }

		/// <summary>
		/// Fills cells in place and changes the grid even when it returns 0 or -1. It returns -1 as
		/// soon as a number has no place left or an empty cell has no candidate.
		/// </summary>
		private int SolveField(int Depth)
		{
			int RemainingFields = 0;
			for (int i = 0 ; i < 9 ; i++)
			{
				for (int j = 0 ; j < 9 ; j++)
					if (Field[i][j] == 0) RemainingFields++;
			}
			// Each pass either places at least one number or returns, so the loop ends.
			while (RemainingFields > 0)
			{
				bool Match = false;
				//Box
				if (!Match)
				{
					for (int i = 0 ; i < 9 ; i++)
					{
						int bx = (i % 3) * 3;
						int by = (i / 3) * 3;
						for (int n = 0 ; n < 9 ; n++)
						{
							if (!BoxHasNumber[i%3][i/3][n])
							{
								// a records the first row found and adds 10 for each further
								// allowed cell, so 0 to 8 means exactly one place; candidates at
								// rows 4 and 5 give 4 and then 14.
								int a = -1;
								int al = -1;
								for (int x = 0 ; x < 3 ; x++)
								{
									for (int y = 0 ; y < 3 ; y++)
										if (Field_Allowed[bx+x][by+y][n])
											if (a == -1)
											{
												a = bx+x;
												al = by+y;
											}
											else a+=10;
								}
								if ((a>-1)&(a<10))
								{
									SetNumber(a,al,n+1);
									Match = true;
									RemainingFields--;
									// break leaves only the number loop; the remaining boxes are
									// still scanned in this pass, using the tables SetNumber has
									// just updated.
									break;
								}
								else if (a == -1)
									return -1;
							}
						}
					}
				}

				//Column
				if (!Match)
				{
					for (int j = 0 ; j < 9 ; j++)
					{ 
						for (int n = 0 ; n < 9 ; n++)
						{
							if (!ColumnHasNumber[j][n])
							{
								int a = -1;
								for (int i = 0 ; i < 9 ; i++)
									if (Field_Allowed[i][j][n])
										if (a == -1) a = i;
										else a += 10;
								if ((a > -1) & (a < 10))
								{
									SetNumber(a,j,n+1);
									Match = true;
									RemainingFields--;
									break;
								}
								else if (a == -1)
									return -1;
							}
						}
					}
				}

				//Row
				if (!Match)
				{
					for (int i = 0 ; i < 9 ; i++)
					{ 
						for (int n = 0 ; n < 9 ; n++)
						{
							if (!RowHasNumber[i][n])
							{
								int a = -1;
								for (int j = 0 ; j < 9 ; j++)
									if (Field_Allowed[i][j][n])
										if (a == -1) a = j;
										else a += 10;
								if ((a > -1) & (a < 10))
								{
									SetNumber(i,a,n+1);
									Match = true;
									RemainingFields--;
									break;
								}
								else if (a == -1)
									return -1;
							}
						}
					}
				}
				//Single Cells
				if (!Match)
				{
					for (int i = 0 ; i < 81 ; i++ )
					{
						int x = i/9, y=i%9;
						if (Field[x][y] > 0) continue;
						// count takes the first candidate's value, and a second candidate adds 10
						// and stops the scan, so 1 to 9 is the sole candidate and 0 an empty cell
						// with none; candidates 3 and 7 give 3, then 13.
						int count = 0;
						for (int j = 0 ; j < 9 ; j++)
						{
							if (Field_Allowed[x][y][j])
							{
								if (count > 0)
								{
									count += 10;
									break;
								}
								else
									count = j+1;
							}
							
						}
						if ((count>0)&(count<10))
						{
							SetNumber(x,y,count);
							Match = true;
							RemainingFields--;
							break;
						}
						else if (count == 0) return -1;
					}
				}
				if (!Match)
				{
					// Every empty cell has at least two candidates here, or the single-cell scan
					// would have placed a number or returned. This picks the cell with the most
					// candidates, the first in scan order on ties, and one with all nine stops the
					// scan.
					int max_count = 0, max_x = 0, max_y = 0;
					for (int i = 0 ; i < 81 ; i++)
					{
						int x = i % 9, y = i / 9, count=0;
						if (Field[x][y] == 0) 
							for (int j = 0 ; j < 9 ; j++)
								if (Field_Allowed[x][y][j])
									count++;
						if (count == 9)
						{
							max_count = 9;
							max_x = x;
							max_y = y;
							break;
						}
						if ((count > 0) && (count > max_count))
						{
							max_count = count;
							max_x = x;
							max_y = y;
						}
					}
					bool Unique = false;
					Sudoku Solution = null;
					for (int i = 0 ; i < 9 ; i++)
					{
						if (Field_Allowed[max_x][max_y][i])
						{
							// Each candidate is tried on a copy and solved recursively; a second
							// solution, or a branch reporting several, returns 0 at once, and no
							// solution at all gives -1.
							Sudoku TestSudoku = new Sudoku(this);
							TestSudoku.SetNumber(max_x,max_y,i+1);
							int sfr = TestSudoku.SolveField(Depth+1);
							if (sfr == 1)
							{
								if (Unique) return 0;
								Unique = true;
								Solution = TestSudoku;
							}
							else if (sfr == 0) return 0;
						}
					}
					if (!Unique)
						return -1;
					// The solution found on the copy is handed back to this grid.
					CopyField(Solution);
					// Only Field comes back from the copy; this grid's candidate and flag tables
					// still describe the state before branching.
					return 1;
				}
			}
			return 1;
		}

		/// <summary>
		/// Does not check that n is allowed. It writes n (1 to 9), removes it from the candidates
		/// of the row, column and box, empties the cell's own candidates and sets the three flags.
		/// </summary>
		public void SetNumber(int x, int y, int n)
		{
			Field[x][y] = (byte) n;
			for (int i = 0 ; i < 9 ; i++)
			{
				Field_Allowed[x][i][n-1] = false;
				Field_Allowed[i][y][n-1] = false;
				// i/3 and i%3 step through the 3x3 box row by row; for x=4, y=7, i=5 this is cell
				// (4,8).
				Field_Allowed[(x/3)*3+i/3][(y/3)*3+i%3][n-1] = false;
				Field_Allowed[x][y][i] = false;
			}
			RowHasNumber[x][n-1] = true;
			ColumnHasNumber[y][n-1] = true;
			BoxHasNumber[x / 3][y / 3][n-1] = true;
		}

		public void Show()
		{
			Console.WriteLine("-------------------------");
			for (int i = 0 ; i < 9 ; i++)
			{
				Console.WriteLine("| {0} {1} {2} | {3} {4} {5} | {6} {7} {8} |",GetFieldValue(i,0),GetFieldValue(i,1),GetFieldValue(i,2),GetFieldValue(i,3),GetFieldValue(i,4),GetFieldValue(i,5),GetFieldValue(i,6),GetFieldValue(i,7),GetFieldValue(i,8));
				if ((i+1) % 3 == 0) Console.WriteLine("-------------------------");
			}
		}
		#region Sudoku-Creation

		/// <summary>
		/// Uses this grid as scratch space and sets on BaseSudoku only the random clues that lead
		/// to one solution. InternalSolveField does not rebuild the tables, so they must already
		/// match Field; depth and solver result are written to the console.
		/// </summary>
		private bool CompleteSudoku(Sudoku BaseSudoku, int Depth)
		{
			Console.Write("{0}",Depth);
			int ss = InternalSolveField();
			Console.Write("({0})",ss);
			// 1 means the clues so far fix one solution and -1 that they conflict; only 0, several
			// solutions, goes on to add a clue.
			if (ss == 1)
				return true;
			else if (ss == -1)
				return false;

			//GenerateRandomOutput
			Random R = new Random();
			Sudoku T = new Sudoku(this);
			bool found = false;
			int a=0, b=0, c=0;
			while (!found)
			{
				a = R.Next(9);
				b = R.Next(9);
				c = R.Next(9);
				if (T.Field_Allowed[a][b][c] == true)
				{
					T.SetNumber(a,b,c+1);
					found = true;
				}
			}
			// On success the same clue is set on BaseSudoku as the recursion unwinds, so
			// BaseSudoku gathers the clues of the successful path.
			if (T.CompleteSudoku(BaseSudoku,Depth+1))
			{
				BaseSudoku.SetNumber(a,b,c+1);
				return true;
			}
			else 
			{
				// The failed number is ruled out for that cell here, and the fresh copy carries
				// that exclusion into the next attempt.
				Field_Allowed[a][b][c] = false;
				T = new Sudoku(this);
				return T.CompleteSudoku(BaseSudoku,Depth+1);
			}
		}

		/// <summary>
		/// Places 15 random clues, each allowed by the candidates left by the earlier ones, then
		/// keeps a copy as the puzzle and lets CompleteSudoku add clues to it; if completion fails,
		/// the whole attempt starts over on a new grid.
		/// </summary>
		public static Sudoku CreateNewSudoku()
		{
			while(true)
			{
				Sudoku S = new Sudoku();
				S.CalculateAllowedField();
				S.CalculateRowsAndColumns();

				int i = 0;

				while (i < 15)
				{
					Random R = new Random();
					int x = R.Next(9), y = R.Next(9), n = R.Next(9);
					if (S.Field_Allowed[x][y][n] == true)
					{
						S.SetNumber(x,y,n+1);
						i++;
					}
				}
				// T holds just the 15 clues and is what gets returned, while S is consumed as
				// scratch space by CompleteSudoku.
				Sudoku T = new Sudoku(S);
				if (S.CompleteSudoku(T,0))
					return T;
			}
		}

		#endregion
	}
}
