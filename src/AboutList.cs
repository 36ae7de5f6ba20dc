/*
 * Shows help as a tree of topics docked on the left and a read-only text box beside it; AddTopic
 * builds nested nodes from a '|' path and stores the text in the last node's Tag, which selection
 * then displays.
 */
using System;
using System.Windows.Forms;

namespace QuariRix
{
	// Help topics in a tree, the selected topic's text beside it

	public class AboutList : UserControl
	{
		private TreeView _Topics = new TreeView();
		private TextBox _Text = new TextBox();

		public AboutList()
		{
			_Topics.Dock = DockStyle.Left;
			_Topics.Width = 200;
			_Topics.HideSelection = false;
			_Topics.AfterSelect += new TreeViewEventHandler( Topics_AfterSelect );

			_Text.Dock = DockStyle.Fill;
			_Text.Multiline = true;
			_Text.ReadOnly = true;
			_Text.WordWrap = true;
			_Text.ScrollBars = ScrollBars.Vertical;

			// The filling text box is added before the tree, so docking gives the tree its left
			// strip first.
			Controls.Add( _Text );
			Controls.Add( _Topics );
		}

		// "Main Window|Source" is the topic "Source" below "Main Window"

		public void AddTopic( string topic, string text )
		{
			TreeNodeCollection nodes = _Topics.Nodes;
			TreeNode node = null;

			foreach ( string part in topic.Split( '|' ) )
			{
				// Lookup is by node key, so topics sharing a prefix reuse the same parent node.
				node = nodes[ part ];
				if ( node == null )
					node = nodes.Add( part, part );

				nodes = node.Nodes;
			}

			node.Tag = text;
			_Topics.ExpandAll();
		}

		private void Topics_AfterSelect( object sender, TreeViewEventArgs e )
		{
			// Parent nodes created only on the way to a topic have no Tag, so selecting them
			// clears the text.
			_Text.Text = (string)e.Node.Tag;
		}
	}
}
