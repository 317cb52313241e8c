/*
 * Shows a 9x9 grid of text boxes and connects four buttons to the Sudoku class. New Sudoku loads a
 * generated puzzle. Solve either solves the boxes as a new puzzle or solves S and writes its
 * answer back. Check marks wrong entries, and Clear empties the grid. Every handler pairs
 * TextBoxes[i*9+j] with Sudoku.Field[i][j], and whether S is null decides how Solve and Check read
 * the boxes. Editing a box turns its text black again, so red marks last only until the next
 * change.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using SudokuGame;

namespace GUISudoku
{
	/// <summary>
	/// Zusammenfassung für Form.
	/// </summary>
	public class Form : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel Panel;
		private System.Windows.Forms.Button btnNewSudoku;
		private System.Windows.Forms.Button btnSolve;
		private System.Windows.Forms.Button btnCheck;
		/// <summary>
		/// Holds the 81 boxes in creation order, so index i*9+j is the box whose first coordinate i
		/// runs left to right on screen; every handler relies on this order.
		/// </summary>
		private System.Collections.ArrayList TextBoxes;
		private System.Windows.Forms.Button btnClear;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Null means no generated puzzle, so Solve reads the boxes as a hand-entered puzzle. Clear
		/// resets it to null, and so does a Solve of boxes that have no single solution.
		/// </summary>
		private SudokuGame.Sudoku S;

		[STAThread] private static void Main() => Application.Run(new Form());

		public Form() : base()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
			
			TextBoxes = new ArrayList();
			for (int i = 0 ; i < 9 ; i++)
			{
				for (int j = 0 ; j < 9 ; j++)
				{
					TextBox T = new TextBox();
					// The extra 5*(i/3) pixels open a gap after every third box to mark the 3x3
					// blocks; for i=3 the left edge is 10+90+5=105 instead of 100.
					T.Location = new Point(10+30*i+5*(i/3),10+30*j+5*(j/3)-1);
					T.TextAlign = HorizontalAlignment.Center;
					T.Size = new Size(28,32);
					T.Name = string.Format("Box{0}{1}",i,j);
					T.Text = "";
					T.MaxLength = 1;
					T.BorderStyle = BorderStyle.FixedSingle;
					T.Font = new Font("Arial", 14F, FontStyle.Bold,GraphicsUnit.Point, 0);
					T.BackColor = Color.FromArgb(250,250,250);
					T.TextChanged += new EventHandler(textBox_TextChanged);
					Panel.Controls.Add(T);
					TextBoxes.Add(T);
				}
			}
		}
		
		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form));
			this.Panel = new System.Windows.Forms.Panel();
			this.btnNewSudoku = new System.Windows.Forms.Button();
			this.btnSolve = new System.Windows.Forms.Button();
			this.btnCheck = new System.Windows.Forms.Button();
			this.btnClear = new System.Windows.Forms.Button();
			this.SuspendLayout();

			// 
			// Panel
			// 
			this.Panel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Panel.Location = new System.Drawing.Point(8, 8);
			this.Panel.Name = "Panel";
			this.Panel.Size = new System.Drawing.Size(300, 300);
			this.Panel.TabIndex = 0;

			// 
			// btnNewSudoku
			// 
			this.btnNewSudoku.Font = new System.Drawing.Font("Arial", 8.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnNewSudoku.Location = new System.Drawing.Point(12, 315);
			this.btnNewSudoku.Name = "btnNewSudoku";
			this.btnNewSudoku.Size = new System.Drawing.Size(81, 20);
			this.btnNewSudoku.TabIndex = 1;
			this.btnNewSudoku.Text = "New Sudoku";
			this.btnNewSudoku.Click += new System.EventHandler(this.btnNewSudoku_Click);

			// 
			// btnSolve
			// 
			this.btnSolve.Font = new System.Drawing.Font("Arial", 8.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnSolve.Location = new System.Drawing.Point(100, 315);
			this.btnSolve.Name = "btnSolve";
			this.btnSolve.Size = new System.Drawing.Size(64, 20);
			this.btnSolve.TabIndex = 2;
			this.btnSolve.Text = "Solve";
			this.btnSolve.Click += new System.EventHandler(this.btnSolve_Click);

			// 
			// btnCheck
			// 
			this.btnCheck.Font = new System.Drawing.Font("Arial", 8.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCheck.Location = new System.Drawing.Point(170, 315);
			this.btnCheck.Name = "btnCheck";
			this.btnCheck.Size = new System.Drawing.Size(64, 20);
			this.btnCheck.TabIndex = 3;
			this.btnCheck.Text = "Check";
			this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);

			// 
			// btnClear
			// 
			this.btnClear.Font = new System.Drawing.Font("Arial", 8.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnClear.Location = new System.Drawing.Point(240, 315);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(60, 20);
			this.btnClear.TabIndex = 4;
			this.btnClear.Text = "Clear";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);

			// 
			// Form
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(316, 341);
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.btnCheck);
			this.Controls.Add(this.btnSolve);
			this.Controls.Add(this.btnNewSudoku);
			this.Controls.Add(this.Panel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form";
			this.Text = "Sudoku";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The generated puzzle stays in S; givens become read-only with a slightly darker
		/// background, and all other boxes are emptied and made editable.
		/// </summary>
		private void btnNewSudoku_Click(object sender, EventArgs e)
		{
			S = Sudoku.CreateNewSudoku();
			for (int i = 0 ; i < 9 ; i++)
			{
				for (int j = 0 ; j < 9 ; j++)
				{
					TextBox T = TextBoxes[i*9+j] as TextBox;
					if (S.Field[i][j] > 0)
					{
						T.Text = string.Format("{0}",S.Field[i][j]);
						T.ReadOnly = true;
						T.BackColor = Color.FromArgb(240,240,240);
					}
					else
					{
						T.Text = "";
						T.ReadOnly = false;
						T.BackColor = Color.FromArgb(250,250,250);
					}
				}
			}
		}

		/// <summary>
		/// With S null the boxes are parsed and solved as a new puzzle; otherwise S itself is
		/// solved and its answer overwrites the boxes.
		/// </summary>
		private void btnSolve_Click(object sender, EventArgs e)
		{
			if (S == null)
			{
				S = new Sudoku();
				for (int i = 0 ; i < 9 ; i++)
				{
					for (int j = 0 ; j < 9 ; j++)
					{
						TextBox T = TextBoxes[i*9+j] as TextBox;
						// Text that ToInt32 cannot parse, and the digit 0, give 0 and so count as
						// an empty cell.
						if (T.Text != "") S.Field[i][j] = (byte) Form.ToInt32(T.Text);
					}
				}
				// The solve runs on a copy because SolveField fills in the grid it is called on,
				// while S must keep only the givens so the loop below can tell them apart.
				Sudoku A = new Sudoku(S);
				int result = A.SolveField();
				if (result == 1)
				{
					for (int i = 0 ; i < 9 ; i++)
					{
						for (int j = 0 ; j < 9 ; j++)
						{
							TextBox T = TextBoxes[i*9+j] as TextBox;
							if (S.Field[i][j] > 0)
								T.BackColor = Color.FromArgb(240,240,240);
							else
							{
								T.BackColor = Color.FromArgb(250,250,250);
								T.Text = string.Format("{0}",A.Field[i][j]);
							}
						}
					}
					MessageBox.Show("Sudoku solved.");
				}
				else if (result == 0)
					MessageBox.Show("Sudoku not unambiguously sovable.");
				else
					MessageBox.Show("Sudoku not sovable.");
				// Without exactly one solution the puzzle is forgotten, so the next Solve reads the
				// corrected boxes.
				if (result != 1) S = null;
			}
			else
			{
				// S is solved in place, so from now on S.Field holds the full solution that Check
				// compares against.
				S.SolveField();
				for (int i = 0 ; i < 9 ; i++)
				{
					for (int j = 0 ; j < 9 ; j++)
					{
						TextBox T = TextBoxes[i*9+j] as TextBox;
						if (T.Text != "")
						{
							if (T.Text != string.Format("{0}",S.Field[i][j]))
							{
								T.Text = string.Format("{0}",S.Field[i][j]);
								// ForeColor is set after Text because changing Text fires
								// textBox_TextChanged, which would otherwise turn the red back to
								// black.
								T.ForeColor = Color.FromArgb(255,0,0);
								T.BackColor = Color.FromArgb(250,250,250);
							}
						}
						else
						{
							T.Text = string.Format("{0}",S.Field[i][j]);
							T.BackColor = Color.FromArgb(250,250,250);
						}
					}
				}
			}
		}

		/// <summary>
		/// Converts the specified string representation of a number to its 32-bit signed integer equivalent.
		/// </summary>
		/// <param name="value">A string that contains the number to convert</param>
		/// <returns>A 32-bit signed integer that is equivalent to the number in value, or 0 if the operation failed.</returns>
		public static int ToInt32(string value)
		{
			try
			{
				// A leading 0x selects base 16, so "0x1F" gives 31; null, malformed or
				// out-of-range text all end in the catch and give 0.
				if (value.StartsWith("0x")) return Convert.ToInt32(value.Substring(2), 16);
				else return Convert.ToInt32(value);
			}
			catch { return 0; }
		}

		/// <summary>
		/// Does nothing while S is null; otherwise it solves S, marks every non-empty box that
		/// differs from the solution in red, and lets empty boxes only make the result incorrect.
		/// </summary>
		private void btnCheck_Click(object sender, EventArgs e)
		{
			if (S != null)
			{
				S.SolveField();
				bool right = true;
				for (int i = 0 ; i < 9 ; i++)
				{
					for (int j = 0 ; j < 9 ; j++)
					{
						TextBox T = TextBoxes[i*9+j] as TextBox;
						if (T.Text != string.Format("{0}",S.Field[i][j]))
						{
							if (T.Text != "")
								T.ForeColor = Color.FromArgb(255,0,0);
							right = false;
						}
					}
				}
				if (right) MessageBox.Show("Sudoku solved.");
				else MessageBox.Show("Sudoku incorrect.");
			}
		}

		/// <summary>
		/// Any change of text, including text set by the other handlers, clears a red mark.
		/// </summary>
		private void textBox_TextChanged(object sender, EventArgs e)
		{
			TextBox T = sender as TextBox;
			T.ForeColor = Color.FromArgb(0,0,0);
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			for (int i = 0 ; i < 9 ; i++)
			{
				for (int j = 0 ; j < 9 ; j++)
				{
					TextBox T = TextBoxes[i*9+j] as TextBox;
					T.Text = "";
					T.ReadOnly = false;
					T.ForeColor = Color.FromArgb(0,0,0);
					T.BackColor = Color.FromArgb(250,250,250);
				}
			}
			// With S null, Check also does nothing until a puzzle is generated or solved.
			S = null;
		}
	}
}
