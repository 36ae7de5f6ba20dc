using System.Windows.Forms;

namespace QuariRix
{
    /// <summary>
    /// Needs ParentDrawItemHandler on the parent's DrawItem event to add the bar and keep it
    /// positioned.
    /// </summary>
    public class ProgressPanel : StatusBarPanel
    {
        // Private data...
        ProgressBar _ProgressBar = new ProgressBar();
        bool isAdded = false;

        // Mirror the value property and repaint at once...
        public int Value
        {
            get { return _ProgressBar.Value; }
            // Refresh and DoEvents let the bar repaint while the UI thread is busy; DoEvents also
            // dispatches queued input, so handlers can re-enter.
            set { _ProgressBar.Value = value; _ProgressBar.Refresh(); Application.DoEvents(); }
        }

        // Mirror the minimum property...
        public int Minimum
        {
            get { return _ProgressBar.Minimum; }
            set { _ProgressBar.Minimum = value; }
        }

        // Mirror the maximum property...
        public int Maximum
        {
            get { return _ProgressBar.Maximum; }
            set { _ProgressBar.Maximum = value; }
        }

        // Mirror the visible property...
        public bool Visible
        {
            get { return _ProgressBar.Visible; }
            set { _ProgressBar.Visible = value; }
        }

        // Expose the ProgressBar control itself...
        public ProgressBar ProgressBar
        {
            get { return _ProgressBar; }
        }

        // Handle the initial placement of the control...
        public void ParentDrawItemHandler(object sender, StatusBarDrawItemEventArgs sbdevent)
        {
            // Test if the progress bar is actually added to the parent control...
            if (!isAdded)
            {
                // Add new progress bar to the status bar control's collection...
                Parent.Controls.Add(_ProgressBar);
                // The flag keeps the bar from being added twice; Parent must already be set at the
                // first draw.
                isAdded = true;
            }

            // Handle draw event for this panel only...
            if (sbdevent.Panel == this)
            {
                // Reposition progress bar...
                _ProgressBar.Bounds = sbdevent.Bounds;
            }
        }
    }
}
