/*
 * Routes user messages: a News instance writes text into the panels of one status bar, and the
 * static methods show modal message boxes with an error, warning or information icon, using the
 * kind of message as the default title.
 */
using System.Windows.Forms;

namespace QuariRix
{
	public class News
	{
		private StatusBar mBar;
		
		/// <summary>
		/// The bar is kept for all later Bar calls.
		/// </summary>
		public News( StatusBar bar )
		{
			mBar = bar;
		}
		
		/// <summary>
		/// Writes to the first panel, so the bar needs at least one panel.
		/// </summary>
		public void Bar( string message )
		{	
			mBar.Panels[0].Text = message;
		}

		public void Bar( string message, int panel )
		{	
			mBar.Panels[panel].Text = message;
		}

		public static void Error( string message )
		{
			MessageBox.Show( message,
							 "Error",
							 MessageBoxButtons.OK,
							 MessageBoxIcon.Error );
		}

		public static void Error( string message, string title )
		{
			MessageBox.Show( message,
							 title,
							 MessageBoxButtons.OK,
							 MessageBoxIcon.Error );
		}

		public static void Warning( string message )
		{
			MessageBox.Show( message,
							 "Warning",
							 MessageBoxButtons.OK,
							 MessageBoxIcon.Warning );
		}

		public static void Warning( string message, string title )
		{
			MessageBox.Show( message,
							 title,
							 MessageBoxButtons.OK,
							 MessageBoxIcon.Warning );
		}

		/// <summary>
		/// Asks a Yes/No question and returns the button chosen, DialogResult.Yes or
		/// DialogResult.No.
		/// </summary>
		public static DialogResult WarningQ( string message )
		{
			return MessageBox.Show( message,
									"Warning",
									MessageBoxButtons.YesNo,
									MessageBoxIcon.Warning );
		}

		public static DialogResult WarningQ( string message, string title )
		{
			return MessageBox.Show( message,
									title,
									MessageBoxButtons.YesNo,
									MessageBoxIcon.Warning );
		}

		public static void Info( string message ) 
		{
			MessageBox.Show( message,
							 "Information",
							 MessageBoxButtons.OK,
							 MessageBoxIcon.Information );
		}

		public static void Info( string message, string title )
		{
			MessageBox.Show( message,
							 title,
							 MessageBoxButtons.OK,
							 MessageBoxIcon.Information );
		}
	}
}
