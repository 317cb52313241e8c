/*
 * Tests a Sudoku solver and its Windows Forms front end with xUnit. SudokuTest turns 81-digit
 * strings, row by row with 0 for an empty cell, into a Sudoku's Field and back. It uses them to
 * check the codes SolveField returns and the text Show prints. FormTest opens a fresh form for
 * each test and finds the 81 boxes and four buttons by control name. For generated puzzles, it
 * gets the expected answer by running the solver on the boxes' digits.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SudokuGame;
using Xunit;

// Show redirects the console, which CreateNewSudoku writes to, and the form wants one thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SudokuTests
{
	public class SudokuTest
	{
		/// <summary>
		/// Puzzle and Solution are a pair: SolveField on Puzzle must leave exactly Solution in
		/// Field.
		/// </summary>
		public const string Puzzle = "000500804000080060240600530900250000060740000002000070000390001630400000000000083";
		public const string Solution = "796532814153984762248617539987253146365741298412869375874395621631428957529176483";
		/// <summary> Only 9 fits into (0,8), but column 8 holds it already. </summary>
		public const string NoSolution = "123456780000000000000000000000000000000000009000000000000000000000000000000000000";

		/// <summary> Digits i*9+j of the text go into Field[i][j]. </summary>
		public static Sudoku FromText(string Digits)
		{
			Sudoku S = new Sudoku();
			// Index i goes to row i/9, column i%9, so i = 10 lands in Field[1][1]; Digits needs at
			// least 81 characters.
			for (int i = 0 ; i < 81 ; i++)
				S.Field[i/9][i%9] = (byte) (Digits[i]-'0');
			return S;
		}

		public static string ToText(Sudoku S)
		{
			string Digits = "";
			for (int i = 0 ; i < 81 ; i++)
				Digits += S.Field[i/9][i%9];
			return Digits;
		}

		[Fact]
		public void SolveFieldTellsOneSeveralOrNoSolution()
		{
			Sudoku S = FromText(Puzzle);
			// The tests expect 1 for a single solution, 0 for more than one and -1 for none.
			Assert.Equal(1, S.SolveField());
			Assert.Equal(Solution, ToText(S));

			// The digits 9 and 5 swap in the empty rectangle (0,1), (0,3), (1,1), (1,3).
			Sudoku TwoSolutions = FromText(Solution);
			// Clearing these four cells leaves two fillings, so SolveField has to report 0 rather
			// than pick one.
			TwoSolutions.Field[0][1] = TwoSolutions.Field[0][3] = TwoSolutions.Field[1][1] = TwoSolutions.Field[1][3] = 0;
			Assert.Equal(0, TwoSolutions.SolveField());

			Assert.Equal(-1, FromText(NoSolution).SolveField());
		}

		[Fact]
		public void ShowPrintsTheGrid()
		{
			StringWriter Output = new StringWriter();
			TextWriter Console_Out = Console.Out;
			Console.SetOut(Output);
			// The finally restores the saved writer even if Show throws, so later output still
			// reaches the real console.
			try { FromText(Puzzle).Show(); }
			finally { Console.SetOut(Console_Out); }
			string Line = "-------------------------";
			// A separator line follows every third row, an empty cell prints as a space, and the
			// trailing "" makes the text end with a newline.
			Assert.Equal(string.Join(Environment.NewLine, Line,
				"|       | 5     | 8   4 |",
				"|       |   8   |   6   |",
				"| 2 4   | 6     | 5 3   |",
				Line,
				"| 9     | 2 5   |       |",
				"|   6   | 7 4   |       |",
				"|     2 |       |   7   |",
				Line,
				"|       | 3 9   |     1 |",
				"| 6 3   | 4     |       |",
				"|       |       |   8 3 |",
				Line, ""), Output.ToString());
		}
	}

	public class FormTest : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own form, shown in the
		/// constructor and disposed afterwards.
		/// </summary>
		private GUISudoku.Form F = new GUISudoku.Form();

		public FormTest() { F.Show(); }

		public void Dispose() { F.Dispose(); }

		/// <summary>
		/// Boxes are children of the control named "Panel", named by row then column, e.g. (3,7)
		/// gives "Box37".
		/// </summary>
		private TextBox Box(int i, int j) { return (TextBox) F.Controls["Panel"].Controls[string.Format("Box{0}{1}",i,j)]; }

		private void Click(string Button) { ((Button) F.Controls[Button]).PerformClick(); }

		/// <summary> Clicks a button and closes the message box that it shows. </summary>
		private void ClickAndCloseMessage(string Button)
		{
			// While a modal message box is open, PerformClick does not return. The timer ticks
			// inside that box's message loop, stops itself, and closes the first open form that is
			// not F.
			Timer Closer = new Timer { Interval = 50 };
			Closer.Tick += (sender, e) =>
			{
				foreach (System.Windows.Forms.Form M in Application.OpenForms)
					if (M != F)
					{
						Closer.Stop();
						M.Close();
						return;
					}
			};
			Closer.Start();
			Click(Button);
		}

		/// <summary> The puzzle in the boxes, each empty box as 0. </summary>
		private string Boxes()
		{
			string Digits = "";
			for (int i = 0 ; i < 81 ; i++)
				Digits += Box(i/9,i%9).Text == "" ? "0" : Box(i/9,i%9).Text;
			return Digits;
		}

		/// <summary> Clicks New Sudoku; returns the puzzle's solution, and in Wrong the first empty box. </summary>
		private string NewSudoku(out int Wrong)
		{
			Click("btnNewSudoku");
			// The position is a flat index, decoded later as row Wrong/9, column Wrong%9.
			Wrong = Boxes().IndexOf('0');
			Sudoku S = SudokuTest.FromText(Boxes());
			S.SolveField();
			return SudokuTest.ToText(S);
		}

		[Fact]
		public void StartShowsEmptyBoxesAndIcon()
		{
			Assert.Equal("Sudoku", F.Text);
			Assert.NotNull(F.Icon);
			Assert.Equal(81, F.Controls["Panel"].Controls.Count);
			Assert.Equal("", Boxes().Replace("0",""));
			foreach (string Button in new string[] { "btnNewSudoku", "btnSolve", "btnCheck", "btnClear" })
				Assert.NotNull(F.Controls[Button]);
		}

		[Fact]
		public void NewSudokuHasOneSolutionThatKeepsItsGivens()
		{
			Click("btnNewSudoku");
			string Givens = Boxes();
			for (int i = 0 ; i < 81 ; i++)
			{
				TextBox T = Box(i/9,i%9);
				Assert.Equal(Givens[i] != '0', T.ReadOnly);
				// Given boxes get the darker grey background and are read-only; the others stay
				// light and editable.
				Assert.Equal(Givens[i] != '0' ? Color.FromArgb(240,240,240) : Color.FromArgb(250,250,250), T.BackColor);
			}
			Sudoku S = SudokuTest.FromText(Givens);
			Assert.Equal(1, S.SolveField());
			string Solved = SudokuTest.ToText(S);
			Assert.DoesNotContain("0", Solved);
			for (int i = 0 ; i < 81 ; i++)
				if (Givens[i] != '0') Assert.Equal(Givens[i], Solved[i]);
		}

		[Fact]
		public void SolveFillsAPuzzleTypedIn()
		{
			// A puzzle without solution first, then the boxes are corrected and solved again.
			foreach (string Typed in new string[] { SudokuTest.NoSolution, SudokuTest.Puzzle })
			{
				for (int i = 0 ; i < 81 ; i++)
					Box(i/9,i%9).Text = Typed[i] == '0' ? "" : Typed.Substring(i,1);
				ClickAndCloseMessage("btnSolve");
			}
			Assert.Equal(SudokuTest.Solution, Boxes());
		}

		[Fact]
		public void SolveFillsAGeneratedPuzzleAndMarksWrongEntries()
		{
			int Wrong;
			string Solved = NewSudoku(out Wrong);
			// (d%9)+1 always yields a different digit from 1 to 9: 9 becomes 1, 4 becomes 5.
			Box(Wrong/9,Wrong%9).Text = string.Format("{0}",(Solved[Wrong]-'0')%9+1);
			Click("btnSolve");
			// Solve must overwrite the wrong entry with the solution and colour only that box red.
			Assert.Equal(Solved, Boxes());
			for (int i = 0 ; i < 81 ; i++)
				Assert.Equal(i == Wrong ? Color.FromArgb(255,0,0) : Color.FromArgb(0,0,0), Box(i/9,i%9).ForeColor);
		}

		[Fact]
		public void CheckMarksWrongEntriesUntilEdited()
		{
			int Wrong;
			string Solved = NewSudoku(out Wrong);
			for (int i = 0 ; i < 81 ; i++)
				Box(i/9,i%9).Text = i == Wrong ? string.Format("{0}",(Solved[i]-'0')%9+1) : Solved.Substring(i,1);
			ClickAndCloseMessage("btnCheck");
			for (int i = 0 ; i < 81 ; i++)
				Assert.Equal(i == Wrong ? Color.FromArgb(255,0,0) : Color.FromArgb(0,0,0), Box(i/9,i%9).ForeColor);
			// Typing the correct digit into the marked box must turn it black again.
			Box(Wrong/9,Wrong%9).Text = Solved.Substring(Wrong,1);
			Assert.Equal(Color.FromArgb(0,0,0), Box(Wrong/9,Wrong%9).ForeColor);
		}

		[Fact]
		public void ClearMakesEveryBoxEmptyAndEditable()
		{
			Click("btnNewSudoku");
			// Clicking Clear after New Sudoku tests that given boxes, which were read-only, become
			// editable and empty.
			Click("btnClear");
			for (int i = 0 ; i < 81 ; i++)
			{
				Assert.Equal("", Box(i/9,i%9).Text);
				Assert.False(Box(i/9,i%9).ReadOnly);
			}
		}
	}
}
