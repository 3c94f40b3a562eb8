using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using SoldeVex.Utilities;

using SoldeVex.Windows.Utilities;


using log4net;

namespace SoldeVex.CaltaZo.WmsBackgroundProvider
{
	public class WmsBackgroundProviderDlgVerwaltung : System.Windows.Forms.Form
	{
		#region Felder
		/// <summary>
		/// Read live from the tree: the first top-level node whose image index is not 0, so it
		/// follows check marks rather than the highlighted row, and is null when no service is
		/// checked.
		/// </summary>
		public WmsBackgroundProviderCapability GpsCurrentWMS
		{
			get
			{
				return GetSelectedWMS();
			}
		}

		/// <summary>
		/// Only takes effect if set before the form loads, because Load compares each service name
		/// with m_currentWMSName; null is ignored and keeps the name the constructor read from the
		/// registry.
		/// </summary>
		public string GpsCurrentWMSName
		{
			set
			{
				if( value != null )
					m_currentWMSName = value;
			}
		}

		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.Button buttonUpdate;
		private System.Windows.Forms.Button buttonNew;
		private SoldeVex.Windows.Utilities.ExtendedTreeView treeView;
		private System.Windows.Forms.GroupBox groupBoxWMS;
		private System.Windows.Forms.TextBox textBoxCopyright;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.TextBox textBoxUrl;
		private System.Windows.Forms.Label labelImageFormat;
		private System.Windows.Forms.Label labelErrorFormat;
		private System.Windows.Forms.ComboBox comboBoxImageFormat;
		private System.Windows.Forms.ComboBox comboBoxErrorFormat;
		private System.Windows.Forms.Label labelUrl;
		private System.Windows.Forms.CheckBox checkBoxScaleBounds;
		private System.Windows.Forms.TextBox textBoxBis;
		private System.Windows.Forms.Label labelBis;
		private System.Windows.Forms.TextBox textBoxVon;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.GroupBox groupBoxLayer;
		private System.Windows.Forms.Button buttonUpdateLayer;
		private System.Windows.Forms.TextBox textBoxCopyrightDruck;
		private System.Windows.Forms.Label labelCopyrightDruck;

		/// <summary>
		/// Refilled and sorted on every load; the tree's top level is built in this order.
		/// </summary>
		private List<string> m_wmsNameList = new List<string>();
		/// <summary>
		/// Shared by all handlers: capabilities are looked up by service name, and
		/// RefreshRegisteredWms persists a changed capability object.
		/// </summary>
		private WmsBackgroundProviderRegistry m_wmsRegistry = new WmsBackgroundProviderRegistry();
		private WmsBackgroundProviderCapability m_currentCaps = null;
		private string m_currentWMSName = null;
		private bool m_fChanges = false;
		/// <summary>
		/// Set only by user edits of the scale bounds; it enables buttonUpdateLayer and is cleared
		/// when the bounds are written into the layer.
		/// </summary>
		private bool m_fScaleChanged = false;
		#endregion

		#region Initialisierung / Löschung System-Objekte
		public WmsBackgroundProviderDlgVerwaltung()
		{
			//
			// Erforderlich für die Unterstützung des Windows Form-Designers
			//
			InitializeComponent();

			// The stored "current" entry, with null passed as the default, decides which service
			// Load checks and selects.
			m_currentWMSName = m_wmsRegistry.BackgroundProvider.GetValue("current", (string) null);
		}
		#endregion

		/// <summary>
		/// Builds the tree from the registry's service list; when the list is null or empty the
		/// tree and fields stay untouched.
		/// </summary>
		private void WmsBackgroundProviderDlgVerwaltung_Load( object sender, EventArgs e )
		{
			string[] wmsNameArr = m_wmsRegistry.GetWmsList();
			m_wmsNameList.Clear();
			if( wmsNameArr != null && wmsNameArr.Length > 0 )
			{
				m_wmsNameList.AddRange( wmsNameArr );
				m_wmsNameList.Sort();

				this.textBoxUrl.Text = null;
				this.textBoxCopyright.Text = null;
				this.comboBoxErrorFormat.Items.Clear();
				this.comboBoxImageFormat.Items.Clear();

				foreach( string wmsName in m_wmsNameList )
				{
					// Es werden nur WMS aufgelistet, zu denen es Capabilities gibt
					WmsBackgroundProviderCapability caps = m_wmsRegistry.GetWmsBackgroundProviderCapability( wmsName );
					if( caps == null )
						continue;

					TreeNode node = new TreeNode( wmsName );
					node.Tag = caps;
					// Service nodes start unchecked; only the current service receives a check
					// mark further down.
					node.SelectedImageIndex = node.ImageIndex = 0;
					this.treeView.Nodes.Add( node );

					string imageFormat = null;
					int numLayersShown = 0;
					foreach( WmsBackgroundProviderCapabilityLayer layer in caps.rootLayer.childLayerList )
					{
						TreeNode lnode = new TreeNode( layer.name );
						lnode.Tag = layer;
						node.Nodes.Add( lnode );
						// Image index 1 marks the layer as shown and 0 as hidden; FormClosed later
						// copies this back into showLayer.
						lnode.SelectedImageIndex = lnode.ImageIndex = layer.showLayer ? 1 : 0;

						int from = layer.ScaleFrom;
						int upto = layer.ScaleUpto;
						// Scale child nodes exist only when at least one bound is set; the "von"
						// node always comes first, the "bis" node second, which buttonUpdateLayer
						// and the text box handlers rely on.
						if( from > 0 || upto > 0 )
						{
							TreeNode snode = new TreeNode( "Von 1:" + from.ToString() );
							snode.Tag = new Pair<string, int>( "von", from );
							// A bound is marked valid only when it is positive and consistent with
							// the other, e.g. from 5000 and upto 25000 marks both, from 25000 and
							// upto 5000 marks neither, and from 5000 with upto 0 marks only "von".
							snode.SelectedImageIndex = snode.ImageIndex = ( ( from > 0 && ( from < upto || upto == 0 ) ) ? 1 : 0 );
							lnode.Nodes.Add( snode );

							snode = new TreeNode( "Bis 1:" + upto.ToString() );
							snode.Tag = new Pair<string, int>( "bis", upto );
							lnode.Nodes.Add( snode );
							snode.SelectedImageIndex = snode.ImageIndex = ( ( upto > 0 && from < upto ) ? 1 : 0 );
						}

						if( layer.showLayer )
							numLayersShown++;
						if( imageFormat == null )
						{
							imageFormat = layer.ImageType;
						}
						else if( imageFormat != layer.ImageType )
						{
							// Das braucht man eigentlich nicht
						}
					}

					if( wmsName == m_currentWMSName )
					{
						// node.Nodes counts layer nodes only: 3 of 3 shown gives index 1, 2 of 3
						// gives 2, and 0 shown leaves the current service unchecked.
						if( numLayersShown == node.Nodes.Count )
						{
							node.SelectedImageIndex = node.ImageIndex = 1;
						}
						else if( numLayersShown > 0 )
						{
							node.SelectedImageIndex = node.ImageIndex = 2;
						}
						node.ExpandAll();
						this.treeView.SelectedNode = node;
					}
				}
			}
		}

		/// <summary>
		/// Validates the choice before an OK close; setting e.Cancel keeps the dialog open so the
		/// user can correct it.
		/// </summary>
		private void WmsBackgroundProviderDlgVerwaltung_FormClosing( object sender, FormClosingEventArgs e )
		{
			if( this.DialogResult == DialogResult.OK )
			{
				// Besides counting checked services, this leaves SelectedNode on the last checked
				// one, so with exactly one the code below works on that service.
				int numNodes = 0;
				foreach( TreeNode node in this.treeView.Nodes )
					if( node.ImageIndex != 0 )
					{
						this.treeView.SelectedNode = node;
						numNodes++;
					}

				string suffix = " Die Änderungen können nicht übernommen werden.";
				// numNodes is reused here for the number of checked layers of the single checked
				// service.
				if( numNodes == 1 )
				{
					numNodes = this.GetSelectedWMSLayersCount( this.treeView.SelectedNode );
					if( numNodes == 0 )
					{
						FormUtilities.Alert( this, "Es ist kein Layer ausgewählt." + suffix );
						e.Cancel = true;
					}
					string imageFormat = this.comboBoxImageFormat.SelectedItem as string;
					if( string.IsNullOrEmpty( imageFormat ) )
					{
						FormUtilities.Alert( this, "Es ist kein Bildformat ausgewählt." + suffix );
						e.Cancel = true;
					}
					// A refused choice keeps the stored image format.
					if( !e.Cancel && imageFormat != ( this.treeView.SelectedNode.Tag as WmsBackgroundProviderCapability ).rootLayer.ImageType )
					{
						( this.treeView.SelectedNode.Tag as WmsBackgroundProviderCapability ).rootLayer.ImageType = imageFormat;
						// UpdateSelection persists the new image format through the now selected
						// service node before the form closes.
						UpdateSelection();
					}
				}
				else if( numNodes == 0 )
				{
					FormUtilities.Alert( this, "Es ist kein WMS ausgewählt." + suffix );
					e.Cancel = true;
				}
				else
				{
					FormUtilities.Alert( this, "Es ist mehr als ein WMS ausgewählt." + suffix );
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Runs only after FormClosing let an OK close through, so exactly one service is checked
		/// at this point.
		/// </summary>
		private void WmsBackgroundProviderDlgVerwaltung_FormClosed( object sender, FormClosedEventArgs e )
		{
			if( this.DialogResult == DialogResult.OK )
			{
				foreach( TreeNode node in this.treeView.Nodes )
					if( node.ImageIndex != 0 )
					{
						// Layer objects serve as keys, letting each registry layer find the tree
						// node built for it.
						Hashtable layerMap = new Hashtable();
						foreach( TreeNode lnode in node.Nodes )
							layerMap[ lnode.Tag ] = lnode;

						WmsBackgroundProviderCapability caps = this.GetWMSFromNode( node );
						var numLayersChanged = 0;
						foreach( WmsBackgroundProviderCapabilityLayer layer in caps.GetWmsLayerArray() )
						{
							// Layers without a tree node keep their showLayer value unchanged.
							TreeNode lnode = layerMap[ layer ] as TreeNode;
							if( lnode != null )
							{
								var showChecked = lnode.ImageIndex != 0;
								if( layer.showLayer != showChecked )
								{
									layer.showLayer = showChecked;
									numLayersChanged++;
								}
							}
						}

						// The registry is rewritten only when at least one layer's visibility
						// actually changed.
						if( numLayersChanged > 0 )
							m_wmsRegistry.RefreshRegisteredWms( caps );

						// Only the first checked service is processed.
						break;
					}

				m_currentCaps = GetSelectedWMS();
			}
		}

		private void SelectWMS( TreeNode treeNode )
		{
			foreach( TreeNode node in treeNode.Nodes )
				treeNode.ImageIndex = treeNode.SelectedImageIndex = ( node == treeNode ) ? 1 : 0;
		}

		private WmsBackgroundProviderCapability GetSelectedWMS()
		{
			foreach( TreeNode node in this.treeView.Nodes )
				if( node.ImageIndex != 0 )
					return node.Tag as WmsBackgroundProviderCapability;
			return null;
		}

		private WmsBackgroundProviderCapability GetWMSFromNode( TreeNode treeNode )
		{
			if( treeNode == null )
				return null;
			return treeNode.Tag as WmsBackgroundProviderCapability;
		}

		/// <summary>
		/// Collects the tags of checked child nodes and returns null rather than an empty array
		/// when none is checked.
		/// </summary>
		private WmsBackgroundProviderCapabilityLayer[] GetSelectedWMSLayers( TreeNode treeNode )
		{
			List<WmsBackgroundProviderCapabilityLayer> ret = new List<WmsBackgroundProviderCapabilityLayer>();
			if( treeNode != null )
				foreach( TreeNode node in treeNode.Nodes )
					if( node.ImageIndex != 0 )
						ret.Add( node.Tag as WmsBackgroundProviderCapabilityLayer );
			return ret.Count > 0 ? ret.ToArray() : null;
		}

		private int GetSelectedWMSLayersCount( TreeNode treeNode )
		{
			int num = 0;
			if( treeNode != null )
				foreach( TreeNode node in treeNode.Nodes )
					if( node.ImageIndex != 0 )
						num++;
			return num;
		}

		/// <summary>
		/// Applies the edit fields to the service that owns the selected node, whether a service,
		/// layer or scale node is selected.
		/// </summary>
		private void UpdateSelection()
		{
			// Name und Url vom selektierten WMS-Node holen
			// Wenn es keine Capabilities zum Selektierten gibt, ist der selektierte Node ein Layer
			// Dann WMS-Node suchen
			// Wenn es keine Capabilities zum WMS-Node gibt, sind weder derselectierte Node noch der WMS-Node
			// 		in dem WmsBackgroundProviderRegistry sondern nur im treeView erfasst;
			// 		... dann zu noch nicht Vorhandenen WMS springen
			// Die Url vergleichen
			// Wenn sie sich unterscheidet, die alte Url in der m_wmsRegistry nachführen, den Rest auf die Reihe bringen
			// Wenn sie sich nicht unterscheidet, den Rest auf die Reihe bringen
			try
			{
				TreeNode tnode = this.treeView.SelectedNode;
				string wmsName = tnode.Text;
				string url = this.textBoxUrl.Text;
				WmsBackgroundProviderCapability caps = null;
				if( tnode.Tag is WmsBackgroundProviderCapability )
				{
					// A service node without registry capabilities opens the add dialog prefilled
					// with name and URL, then refreshes the fields and returns without comparing
					// URLs.
					if( ( caps = m_wmsRegistry.GetWmsBackgroundProviderCapability( wmsName ) ) == null )
					{
						WmsBackgroundProviderDlgAddWms dlg = new WmsBackgroundProviderDlgAddWms();
						dlg.ServiceName = wmsName;
						dlg.ServiceUrl = url;
						if( dlg.ShowDialog( this ) == DialogResult.OK )
							caps = m_wmsRegistry.GetWmsBackgroundProviderCapability( wmsName );
						if( caps == null )
							throw new Exception( "Capability zum Kartendienst nicht vorhanden" );

						// WMS aktivieren ...
						this.treeView_AfterSelect( this.treeView, new TreeViewEventArgs( tnode ) );
						return;
					}
				}
				else
				{
					// For a layer or scale node the walk up the tree reaches the service node;
					// without registry capabilities nothing is saved.
					tnode = FindWMSNode( tnode );
					if( tnode == null )
						throw new Exception( "Zum Knoten \"" + this.treeView.SelectedNode.Text + "\" wurde kein WMS-Knoten gefunden." );
					wmsName = tnode.Text;
					if( ( caps = m_wmsRegistry.GetWmsBackgroundProviderCapability( wmsName ) ) == null )
						return;
				}

				// A changed URL is written into the capabilities and saved without committing,
				// because re-registering the service under the new URL follows.
				if( url != caps.url )
				{
					caps.url = url;
					SaveOnShowLayerChanged( tnode, false );

					// Kartenkonfiguration: Layer neu ...
					WmsBackgroundProviderServices services = new WmsBackgroundProviderServices();
					string msg = services.WmsBackgroundProviderReregisterWms( this, url, wmsName );
					// A non-empty message from re-registering is thrown and shown as an alert, so
					// m_fChanges stays set and buttonUpdate stays enabled.
					if( Str.IsValid( msg ) )
						throw new Exception( msg );
				}
				else
					SaveOnShowLayerChanged( tnode, true );
				// Reached only when every step succeeded.
				m_fChanges = false;
			}
			catch( Exception exc )
			{
				FormUtilities.Alert( this, exc );
			}
		}

		private void SaveOnShowLayerChanged( TreeNode treeNode, bool fCommit )
		{
			WmsBackgroundProviderCapability caps = treeNode == null ? null : treeNode.Tag as WmsBackgroundProviderCapability;
			if( caps == null || caps.rootLayer == null )
				return;

			try
			{
				caps.Copyrighttext = this.textBoxCopyright.Text;
				caps.CopyrightDruck = this.textBoxCopyrightDruck.Text;
				// The image format is pushed into the layers only when this service node itself is
				// selected and a real format is chosen; index 0 is the blank entry AfterSelect
				// puts first, so blank never overwrites the layers.
				if( this.treeView.SelectedNode?.Tag is WmsBackgroundProviderCapability &&
						this.treeView.SelectedNode == treeNode && this.comboBoxImageFormat.SelectedIndex != 0 )
				{
					// Beim Bildformat geht man davon aus, dass alle Wms-Layer auf den selben Wert eingestellt sind.
					// Die Datenhaltung sieht aber vor, dass jeder Layer das Bildformat individuell hält.
					// Kommt das mal vor, dass die Layer unterschiedliches Bildformat haben, dann setzen wir alle Layer
					// auf das Bildformat ein, das dem selektierten Bildformat entspricht.
					foreach( WmsBackgroundProviderCapabilityLayer layer in caps.GetWmsLayerArray() )
						layer.ImageType = this.comboBoxImageFormat.SelectedItem as string;
				}

				if( fCommit )
					m_wmsRegistry.RefreshRegisteredWms( caps );

				m_fChanges = false;
				EnableControls();
			}
			catch( Exception exc )
			{
				FormUtilities.Alert( this, exc );
			}
		}

		/// <summary>
		/// Walks up through parents until a node tagged with capabilities is found; returns null
		/// when none is found or the input is null.
		/// </summary>
		private TreeNode FindWMSNode( TreeNode treeNode )
		{
			while( treeNode != null && !( treeNode.Tag is WmsBackgroundProviderCapability ) )
				treeNode =  treeNode.Parent;
			return treeNode;
		}

		/// <summary>
		/// Writes the bounds held in the scale nodes into the selected layer object in memory; this
		/// handler makes no registry call.
		/// </summary>
		private void buttonUpdateLayer_Click( object sender, EventArgs e )
		{
			TreeNode node = this.treeView.SelectedNode;
			WmsBackgroundProviderCapabilityLayer layer = node?.Tag as WmsBackgroundProviderCapabilityLayer;
			if( layer != null )
			{
				// Without exactly the two scale nodes, which unchecking the bounds box removes,
				// both bounds become 0, meaning no limit.
				if( node.Nodes.Count == 2 )
				{
					TreeNode fnode = node.Nodes[ 0 ];
					TreeNode bnode = node.Nodes[ 1 ];
					layer.ScaleFrom = ( fnode.Tag as Pair< string, int > ).Second;
					layer.ScaleUpto = ( bnode.Tag as Pair< string, int > ).Second;
				}
				else
					layer.ScaleFrom = layer.ScaleUpto = 0;
				m_fScaleChanged = false;
				EnableControls();
			}
		}

		/// <summary>
		/// Adds a service through the add dialog and inserts its node with layer and scale children
		/// built the same way as in Load.
		/// </summary>
		private void buttonNew_Click( object sender, EventArgs e )
		{
			WmsBackgroundProviderDlgAddWms dlg = new WmsBackgroundProviderDlgAddWms();
			if( dlg.ShowDialog( this ) == DialogResult.OK )
			{
				string servicename = dlg.ServiceName;
				WmsBackgroundProviderCapability caps = m_wmsRegistry.GetWmsBackgroundProviderCapability( servicename );
				if( caps == null )
				{
					MessageBox.Show( "Eigenschaften (Capabilities) des Kartendiensts nicht vorhanden." );
				}
				else
				{
					int pos = -1;
					// Inserts before the first node whose text compares greater ignoring case,
					// keeping the list alphabetic: with "Alpha" and "Delta", a new "beta" lands at
					// index 1; with no greater name pos stays -1 and the node is appended.
					foreach( TreeNode node in treeView.Nodes )
						if( string.Compare( node.Text, servicename, true ) > 0 )
						{
							pos = node.Index;
							break;
						}

					TreeNode wnode = new TreeNode( servicename );
					wnode.Tag = caps;
					if( pos == -1 )
						treeView.Nodes.Add( wnode );
					else
						treeView.Nodes.Insert( pos, wnode );

					string imageFormat = null;
					int numLayersShown = 0;
					foreach( WmsBackgroundProviderCapabilityLayer layer in caps.rootLayer.childLayerList )
					{
						TreeNode lnode = new TreeNode( layer.name );
						wnode.Nodes.Add( lnode );
						lnode.Tag = layer;
						lnode.SelectedImageIndex = lnode.ImageIndex = layer.showLayer ? 1 : 0;

						int from = layer.ScaleFrom;
						int upto = layer.ScaleUpto;
						if( from > 0 || upto > 0 )
						{
							TreeNode snode = new TreeNode( "Von 1:" + from.ToString() );
							snode.Tag = new Pair<string, int>( "von", from );
							snode.SelectedImageIndex = snode.ImageIndex = ( ( from > 0 && ( from < upto || upto == 0 ) ) ? 1 : 0 );
							lnode.Nodes.Add( snode );

							snode = new TreeNode( "Bis 1:" + upto.ToString() );
							snode.Tag = new Pair<string, int>( "bis", upto );
							lnode.Nodes.Add( snode );
							snode.SelectedImageIndex = snode.ImageIndex = ( ( upto > 0 && from < upto ) ? 1 : 0 );
						}

						if( layer.showLayer )
							numLayersShown++;
						if( imageFormat == null )
						{
							imageFormat = layer.ImageType;
						}
						else if( imageFormat != layer.ImageType )
						{
							// Das braucht man eigentlich nicht
						}
					}
				}
			}
		}

		private void buttonUpdate_Click( object sender, EventArgs e )
		{
			UpdateSelection();
		}

		/// <summary>
		/// Deletes the service that owns the selected node after the user confirms, then selects a
		/// neighbouring service.
		/// </summary>
		private void buttonDelete_Click( object sender, EventArgs e )
		{
			try
			{
				TreeNode node = FindWMSNode( this.treeView.SelectedNode );
				if( node == null )
					throw new Exception( "Zum Knoten \"" + this.treeView.SelectedNode?.Text + "\" wurde kein WMS-Knoten gefunden." );
				string wmsName = node.Text;
				if( ! string.IsNullOrEmpty( wmsName ) &&
						FormUtilities.Ask( this, "Soll der Kartendienst \"" + wmsName + "\" wirklich gelöscht werden?" ) )
				{
					// Unregistering throws on failure before the node is removed, so the tree
					// keeps the service when the registry could not delete it.
					WmsUnregisterService( wmsName );
					int pos = this.treeView.Nodes.IndexOf( node );
					this.treeView.Nodes.Remove( node );
					// Keeps the same index, or steps back if the last node was removed: of 3 nodes
					// deleting index 2 selects index 1, and deleting the only node selects
					// nothing.
					if( pos >= this.treeView.Nodes.Count && pos>0 )
						pos--;
					if( pos < this.treeView.Nodes.Count )
						this.treeView.SelectedNode = this.treeView.Nodes[ pos ];
				}
			}
			catch( Exception exc )
			{
				FormUtilities.Alert( this, exc );
			}
		}

		private void WmsUnregisterService( string wmsName )
		{
			WmsBackgroundProviderServices services = new WmsBackgroundProviderServices();
			if( ! services.WmsBackgroundProviderUnregisterWms( wmsName ) )
				throw new Exception( "Löschen des Kartendienstes fehlgeschlagen" );
		}

		private void buttonHelp_Click( object sender, EventArgs e )
		{

		}

		/// <summary>
		/// The Focused check ignores text set by AfterSelect, so only typing by the user marks the
		/// dialog as changed.
		/// </summary>
		private void textBoxUrl_TextChanged( object sender, EventArgs e )
		{
			if( (sender as Control).Focused )
				this.EnableControlsOnChanges();
		}

		private void textBoxCopyright_TextChanged( object sender, EventArgs e )
		{
			if( (sender as Control).Focused )
				this.EnableControlsOnChanges();
		}

		/// <summary>
		/// A user's format choice is applied at once through UpdateSelection rather than waiting
		/// for buttonUpdate.
		/// </summary>
		private void comboBoxImageFormat_SelectedIndexChanged( object sender, EventArgs e )
		{
			if( (sender as Control).Focused )
			{
				this.EnableControlsOnChanges();
				this.UpdateSelection();
			}
		}

		private void comboBoxErrorFormat_SelectedIndexChanged( object sender, EventArgs e )
		{

		}

		/// <summary>
		/// Only clicks on a node's image toggle its check mark; clicks on the label merely select
		/// the node.
		/// </summary>
		private void treeView_MouseClick( object sender, MouseEventArgs e )
		{
			Point pt = new Point( e.X, e.Y );
			TreeViewHitTestInfo info = this.treeView.HitTest( pt );
			TreeNode node = info.Node;
			if( node != null && info.Location == TreeViewHitTestLocations.Image )
				this.ImageClicked( node );
		}

		/// <summary>
		/// Toggles a check mark and keeps service and layer marks in step; also reached by the
		/// Space key.
		/// </summary>
		private void ImageClicked( TreeNode treeNode )
		{
			if( treeNode == null )
				return;

			TreeNode p = treeNode.Parent;
			if( p == null )
			{
				// Index 1 and 2 both count as checked for a service node.
				bool subTreeChecked = treeNode.ImageIndex > 0;

				int numLayersSelected = this.GetSelectedWMSLayersCount( treeNode );
				if( subTreeChecked )
				{
					treeNode.SelectedImageIndex = treeNode.ImageIndex = 0;
					// Layers are cleared only when all of them were checked; a partial layer
					// choice survives unchecking the service.
					if( numLayersSelected == treeNode.Nodes.Count )
						foreach( TreeNode c in treeNode.Nodes )
							c.SelectedImageIndex = c.ImageIndex = 0;
				}
				else
				{
					// Only one service can be checked at a time, so every other service is
					// unchecked first.
					foreach( TreeNode node in this.treeView.Nodes )
						node.SelectedImageIndex = node.ImageIndex = 0;

					// With 4 layers and 2 checked the service gets index 2; with none checked, the
					// service and all its layers become checked.
					if( numLayersSelected == treeNode.Nodes.Count )
						treeNode.SelectedImageIndex = treeNode.ImageIndex = 1;
					else if( numLayersSelected > 0 )
						treeNode.SelectedImageIndex = treeNode.ImageIndex = 2;
					else
					{
						treeNode.SelectedImageIndex = treeNode.ImageIndex = 1;
						foreach( TreeNode c in treeNode.Nodes )
							c.SelectedImageIndex = c.ImageIndex = 1;
					}
				}
				// Collapsing everything then expanding this node leaves only the clicked service
				// open.
				this.treeView.CollapseAll();
				treeNode.ExpandAll();
			}
			else
			{
				// Child nodes switch between 0 and 1; index 2 is never set here.
				treeNode.SelectedImageIndex = treeNode.ImageIndex = treeNode.ImageIndex == 0 ? 1 : 0;

				// The parent's mark is recomputed only while it is checked; when the last child is
				// unchecked the parent keeps its old index.
				if( p.ImageIndex != 0 )
				{
					int num = 0;
					foreach( TreeNode cn in p.Nodes )
						if( cn.ImageIndex != 0 ) num++;
					if( num == p.Nodes.Count )
						p.SelectedImageIndex = p.ImageIndex = 1;
					else if( num > 0 )
						p.SelectedImageIndex = p.ImageIndex = 2;
				}
			}
		}

		/// <summary>
		/// Fills the service fields for a service node or the scale fields for a layer node; scale
		/// nodes only update the button states.
		/// </summary>
		private void treeView_AfterSelect( object sender, TreeViewEventArgs e )
		{
			TreeNode treeNode = e.Node;

			// Der angeklickte Node ist ein WMS
			WmsBackgroundProviderCapability wmsCaps = treeNode.Tag as WmsBackgroundProviderCapability;
			if( wmsCaps != null )
			{
				this.textBoxUrl.Text = wmsCaps.url;
				// The multiline text boxes need "\r\n"; bare "\n" is converted only when no "\r"
				// occurs, so text already using "\r\n" is not doubled.
				if( Str.CountOf( wmsCaps.Copyrighttext, "\n" ) > 0 && Str.CountOf( wmsCaps.Copyrighttext, "\r" ) == 0 )
					this.textBoxCopyright.Text = wmsCaps.Copyrighttext.Replace( "\n", "\r\n" );
				else
					this.textBoxCopyright.Text = wmsCaps.Copyrighttext;

				if( Str.CountOf( wmsCaps.CopyrightDruck, "\n" ) > 0 && Str.CountOf( wmsCaps.CopyrightDruck, "\r" ) == 0 )
					this.textBoxCopyrightDruck.Text = wmsCaps.CopyrightDruck.Replace( "\n", "\r\n" );
				else
					this.textBoxCopyrightDruck.Text = wmsCaps.CopyrightDruck;

				this.comboBoxImageFormat.Items.Clear();
				// The blank entry sorts first in the sorted combo box and stands for "no common
				// format".
				this.comboBoxImageFormat.Items.Add( "" );
				this.comboBoxImageFormat.Items.AddRange( wmsCaps.imageMimeTypeArr );
				string imageFormat = wmsCaps.rootLayer.ImageType;
				// FindStringExact returns -1 for a format not in the list, which Math.Max turns
				// into the blank entry.
				this.comboBoxImageFormat.SelectedIndex = Math.Max( 0, this.comboBoxImageFormat.FindStringExact( imageFormat ) );

				int numLayersShown = 0;
				string lastLayerFormat = null;
				foreach( TreeNode lnode in treeNode.Nodes )
					if( lnode.ImageIndex != 0 )
					{
						lastLayerFormat = ( lnode.Tag as WmsBackgroundProviderCapabilityLayer ).ImageType;
						numLayersShown++;
					}

				// When checked layers disagree with the service's format, one checked layer shows
				// its own format and several show blank; the last checked layer's format is the
				// one compared.
				if( lastLayerFormat != null && imageFormat != lastLayerFormat )
				{
					if( numLayersShown == 1 )
						this.comboBoxImageFormat.SelectedIndex = Math.Max( 0, this.comboBoxImageFormat.FindStringExact( lastLayerFormat ) );
					else
						this.comboBoxImageFormat.SelectedIndex = 0;
				}

				this.comboBoxErrorFormat.Items.Clear();
				this.comboBoxErrorFormat.Items.AddRange( wmsCaps.errorTextFormatArr );
				this.comboBoxErrorFormat.SelectedIndex = 0;
			}
			else
			{
				WmsBackgroundProviderCapabilityLayer layer = treeNode.Tag as WmsBackgroundProviderCapabilityLayer;
				if( layer != null )
				{
					// A bound of 0 shows as empty text, and the check box is ticked when either
					// bound is set; the handlers return early because these controls are not
					// focused.
					this.textBoxVon.Text = layer.ScaleFrom == 0 ? "" : layer.ScaleFrom.ToString();
					this.textBoxBis.Text = layer.ScaleUpto == 0 ? "" : layer.ScaleUpto.ToString();
					this.checkBoxScaleBounds.Checked = layer.ScaleFrom > 0 || layer.ScaleUpto > 0;

					wmsCaps = treeNode.Parent.Tag as WmsBackgroundProviderCapability;
					string imageFormatWMS = wmsCaps.rootLayer.ImageType;
					// With no service-wide format the layer's own format is selected, which may
					// leave no entry selected if it is not in the list.
					if( string.IsNullOrEmpty( imageFormatWMS ) )
						this.comboBoxImageFormat.SelectedIndex = this.comboBoxImageFormat.FindStringExact( layer.ImageType );
					else if( imageFormatWMS != layer.ImageType )
					{
						int numLayersShown = 0;
						foreach( TreeNode lnode in treeNode.Parent.Nodes )
							if( lnode.ImageIndex != 0 )
								numLayersShown++;
						if( numLayersShown == 1 )
							this.comboBoxImageFormat.SelectedIndex = Math.Max( 0, this.comboBoxImageFormat.FindStringExact( layer.ImageType ) );
						else
							this.comboBoxImageFormat.SelectedIndex = 0;
					}
				}
			}
			this.EnableControls();
		}

		/// <summary>
		/// The focus check ignores the Checked value set by AfterSelect, so only a user click adds
		/// or removes scale nodes.
		/// </summary>
		private void checkBoxScaleBounds_CheckedChanged( object sender, EventArgs e )
		{
			if( ! this.checkBoxScaleBounds.Focused )
				return;

			TreeNode wnode = this.treeView.SelectedNode;
			if( wnode != null && wnode.Tag is WmsBackgroundProviderCapabilityLayer )
			{
				// Ticking the box on a layer without scale nodes builds the "von"/"bis" pair from
				// the text boxes; any other case removes the layer's child nodes, which
				// buttonUpdateLayer then stores as bounds 0.
				if( this.checkBoxScaleBounds.Checked && wnode.Nodes.Count == 0 )
				{
					int from = Str.ToInt32( this.textBoxVon.Text, 0 );
					int upto = Str.ToInt32( this.textBoxBis.Text, 0 );

					TreeNode snode = new TreeNode( "Von 1:" + from.ToString() );
					snode.SelectedImageIndex = snode.ImageIndex = ( ( from > 0 && ( from < upto || upto == 0 ) ) ? 1 : 0 );
					snode.Tag = new Pair<string, int>( "von", from );
					wnode.Nodes.Add( snode );

					snode = new TreeNode( "Bis 1:" + upto.ToString() );
					snode.SelectedImageIndex = snode.ImageIndex = ( ( upto > 0 && from < upto ) ? 1 : 0 );
					snode.Tag = new Pair<string, int>( "bis", upto );
					wnode.Nodes.Add( snode );

					wnode.ExpandAll();
				}
				else
					wnode.Nodes.Clear();
				this.EnableControlsOnScaleChanges();
			}
		}

		private void checkBoxSchummerung_CheckedChanged( object sender, EventArgs e )
		{

		}

		/// <summary>
		/// Works only while the selected layer has its two scale nodes, updating the "von" pair
		/// value and label.
		/// </summary>
		private void textBoxVon_TextChanged( object sender, EventArgs e )
		{
			if( !(sender as Control).Focused )
				return;

			TreeNode wnode = this.treeView.SelectedNode;
			if( wnode != null && wnode.Tag is WmsBackgroundProviderCapabilityLayer && wnode.Nodes.Count == 2 )
			{
				TreeNode fnode = wnode.Nodes[ 0 ];
				TreeNode pnode = wnode.Nodes[ 1 ];

				int from = Str.ToInt32( this.textBoxVon.Text, 0 );
				int upto = ( pnode.Tag as Pair< string, int > ).Second;

				( fnode.Tag as Pair< string, int > ).Second = from;
				fnode.Text = "Von 1:" + from.ToString();
				// Both marks are recomputed, since validity depends on both bounds: "von" 30000
				// with "bis" 25000 clears both marks.
				fnode.SelectedImageIndex = fnode.ImageIndex = ( ( from > 0 && ( from < upto || upto == 0 ) ) ? 1 : 0 );

				pnode.SelectedImageIndex = pnode.ImageIndex = ( ( upto > 0 && from < upto ) ? 1 : 0 );

				this.EnableControlsOnScaleChanges();
			}
		}

		/// <summary>
		/// Mirrors textBoxVon_TextChanged for the upper bound, reading the lower bound from the
		/// "von" node.
		/// </summary>
		private void textBoxBis_TextChanged( object sender, EventArgs e )
		{
			if( !(sender as Control).Focused )
				return;

			TreeNode wnode = this.treeView.SelectedNode;
			if( wnode != null && wnode.Tag is WmsBackgroundProviderCapabilityLayer && wnode.Nodes.Count == 2 )
			{
				TreeNode fnode = wnode.Nodes[ 0 ];
				TreeNode pnode = wnode.Nodes[ 1 ];

				int from = ( fnode.Tag as Pair< string, int > ).Second;
				int upto = Str.ToInt32( this.textBoxBis.Text, 0 );

				( pnode.Tag as Pair< string, int > ).Second = upto;
				pnode.Text = "Bis 1:" + upto.ToString();
				pnode.SelectedImageIndex = pnode.ImageIndex = ( ( upto > 0 && from < upto ) ? 1 : 0 );

				fnode.SelectedImageIndex = fnode.ImageIndex = ( ( from > 0 && ( from < upto || upto == 0 ) ) ? 1 : 0 );

				this.EnableControlsOnScaleChanges();
			}
		}

		private void treeView_KeyDown( object sender, KeyEventArgs e )
		{
		}

		/// <summary>
		/// Space toggles the selected node's check mark the same way as a click on its image.
		/// </summary>
		private void treeView_PreviewKeyDown( object sender, PreviewKeyDownEventArgs e )
		{
			switch( e.KeyCode )
			{
				case Keys.Space:
					if( this.treeView.SelectedNode != null)
						this.ImageClicked( this.treeView.SelectedNode );
					break;
			}
		}

		/// <summary>
		/// The layer group box is enabled only while a layer node is selected, so scale edits
		/// always target a layer.
		/// </summary>
		private void EnableControls()
		{
			this.buttonUpdate.Enabled = m_fChanges;
			this.buttonUpdateLayer.Enabled = m_fScaleChanged;
			this.groupBoxLayer.Enabled = this.treeView.SelectedNode?.Tag is WmsBackgroundProviderCapabilityLayer;
		}

		private void EnableControlsOnChanges()
		{
			m_fChanges = true;
			this.EnableControls();
		}

		private void EnableControlsOnScaleChanges()
		{
			m_fScaleChanged = true;
			this.EnableControls();
		}

		private void textBoxCopyrightDruck_TextChanged( object sender, EventArgs e )
		{
			if( ! (sender as Control).Focused )
				return;
			m_fChanges = true;
			this.EnableControls();
		}



		#region Windows Form Designer-generierter Code
		/// <summary>
		/// Die bei der Designerbearbeitung benötigte Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns the image list created with it, so disposing it also releases the
			// tree's check mark images.
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert
		/// werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SoldeVex.CaltaZo.WmsBackgroundProvider.WmsBackgroundProviderDlgVerwaltung ) );
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonUpdate = new System.Windows.Forms.Button();
			this.buttonNew = new System.Windows.Forms.Button();
			this.groupBoxWMS = new System.Windows.Forms.GroupBox();
			this.textBoxCopyrightDruck = new System.Windows.Forms.TextBox();
			this.labelCopyrightDruck = new System.Windows.Forms.Label();
			this.textBoxCopyright = new System.Windows.Forms.TextBox();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.textBoxUrl = new System.Windows.Forms.TextBox();
			this.labelImageFormat = new System.Windows.Forms.Label();
			this.labelErrorFormat = new System.Windows.Forms.Label();
			this.comboBoxImageFormat = new System.Windows.Forms.ComboBox();
			this.comboBoxErrorFormat = new System.Windows.Forms.ComboBox();
			this.labelUrl = new System.Windows.Forms.Label();
			this.textBoxBis = new System.Windows.Forms.TextBox();
			this.labelBis = new System.Windows.Forms.Label();
			this.textBoxVon = new System.Windows.Forms.TextBox();
			this.checkBoxScaleBounds = new System.Windows.Forms.CheckBox();
			this.imageList = new System.Windows.Forms.ImageList( this.components );
			this.buttonOk = new System.Windows.Forms.Button();
			this.groupBoxLayer = new System.Windows.Forms.GroupBox();
			this.buttonUpdateLayer = new System.Windows.Forms.Button();
			this.treeView = new SoldeVex.Windows.Utilities.ExtendedTreeView();
			this.groupBoxWMS.SuspendLayout();
			this.groupBoxLayer.SuspendLayout();
			this.SuspendLayout();
			//
			// buttonClose
			//
			this.buttonClose.Anchor = ( (System.Windows.Forms.AnchorStyles.Bottom) | (System.Windows.Forms.AnchorStyles.Left) );
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonClose.Location = new System.Drawing.Point( 154, 404 );
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size( 90, 23 );
			this.buttonClose.TabIndex = 11;
			this.buttonClose.Text = "Schließen";
			this.buttonClose.UseVisualStyleBackColor = true;
			//
			// buttonHelp
			//
			this.buttonHelp.Anchor = ( (System.Windows.Forms.AnchorStyles.Bottom) | (System.Windows.Forms.AnchorStyles.Left) );
			this.buttonHelp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonHelp.Location = new System.Drawing.Point( 452, 404 );
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size( 90, 23 );
			this.buttonHelp.TabIndex = 12;
			this.buttonHelp.Text = "Hilfe";
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler( this.buttonHelp_Click );
			//
			// buttonDelete
			//
			this.buttonDelete.Anchor = ( (System.Windows.Forms.AnchorStyles.Bottom) | (System.Windows.Forms.AnchorStyles.Left) );
			this.buttonDelete.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonDelete.Location = new System.Drawing.Point( 346, 404 );
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size( 90, 23 );
			this.buttonDelete.TabIndex = 10;
			this.buttonDelete.Text = "Lösc&hen";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new System.EventHandler( this.buttonDelete_Click );
			//
			// buttonUpdate
			//
			this.buttonUpdate.Anchor = ( (System.Windows.Forms.AnchorStyles.Bottom) | (System.Windows.Forms.AnchorStyles.Left) );
			this.buttonUpdate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonUpdate.Location = new System.Drawing.Point( 6, 277 );
			this.buttonUpdate.Name = "buttonUpdate";
			this.buttonUpdate.Size = new System.Drawing.Size( 126, 23 );
			this.buttonUpdate.TabIndex = 9;
			this.buttonUpdate.Text = "Än&dern";
			this.buttonUpdate.UseVisualStyleBackColor = true;
			this.buttonUpdate.Click += new System.EventHandler( this.buttonUpdate_Click );
			//
			// buttonNew
			//
			this.buttonNew.Anchor = ( (System.Windows.Forms.AnchorStyles.Bottom) | (System.Windows.Forms.AnchorStyles.Left) );
			this.buttonNew.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonNew.Location = new System.Drawing.Point( 250, 404 );
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.Size = new System.Drawing.Size( 90, 23 );
			this.buttonNew.TabIndex = 8;
			this.buttonNew.Text = "&Neu...";
			this.buttonNew.UseVisualStyleBackColor = true;
			this.buttonNew.Click += new System.EventHandler( this.buttonNew_Click );
			//
			// groupBoxWMS
			//
			this.groupBoxWMS.Anchor = ( (System.Windows.Forms.AnchorStyles.Top) | (System.Windows.Forms.AnchorStyles.Right) );
			this.groupBoxWMS.Controls.Add( this.textBoxCopyrightDruck );
			this.groupBoxWMS.Controls.Add( this.labelCopyrightDruck );
			this.groupBoxWMS.Controls.Add( this.buttonUpdate );
			this.groupBoxWMS.Controls.Add( this.textBoxCopyright );
			this.groupBoxWMS.Controls.Add( this.labelCopyright );
			this.groupBoxWMS.Controls.Add( this.textBoxUrl );
			this.groupBoxWMS.Controls.Add( this.labelImageFormat );
			this.groupBoxWMS.Controls.Add( this.labelErrorFormat );
			this.groupBoxWMS.Controls.Add( this.comboBoxImageFormat );
			this.groupBoxWMS.Controls.Add( this.comboBoxErrorFormat );
			this.groupBoxWMS.Controls.Add( this.labelUrl );
			this.groupBoxWMS.Location = new System.Drawing.Point( 273, 7 );
			this.groupBoxWMS.Name = "groupBoxWMS";
			this.groupBoxWMS.Size = new System.Drawing.Size( 358, 308 );
			this.groupBoxWMS.TabIndex = 14;
			this.groupBoxWMS.TabStop = false;
			this.groupBoxWMS.Text = "Eigenschaften des WMS";
			//
			// textBoxCopyrightDruck
			//
			this.textBoxCopyrightDruck.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
			            | System.Windows.Forms.AnchorStyles.Right ) );
			this.textBoxCopyrightDruck.Location = new System.Drawing.Point( 6, 168 );
			this.textBoxCopyrightDruck.Multiline = true;
			this.textBoxCopyrightDruck.Name = "textBoxCopyrightDruck";
			this.textBoxCopyrightDruck.Size = new System.Drawing.Size( 346, 40 );
			this.textBoxCopyrightDruck.TabIndex = 11;
			this.textBoxCopyrightDruck.WordWrap = false;
			this.textBoxCopyrightDruck.TextChanged += new System.EventHandler( this.textBoxCopyrightDruck_TextChanged );
			//
			// labelCopyrightDruck
			//
			this.labelCopyrightDruck.AutoSize = true;
			this.labelCopyrightDruck.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
			this.labelCopyrightDruck.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelCopyrightDruck.Location = new System.Drawing.Point( 3, 152 );
			this.labelCopyrightDruck.Name = "labelCopyrightDruck";
			this.labelCopyrightDruck.Size = new System.Drawing.Size( 116, 13 );
			this.labelCopyrightDruck.TabIndex = 10;
			this.labelCopyrightDruck.Text = "Copyrighttext im Druck:";
			//
			// textBoxCopyright
			//
			this.textBoxCopyright.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
			            | System.Windows.Forms.AnchorStyles.Right ) );
			this.textBoxCopyright.Location = new System.Drawing.Point( 6, 108 );
			this.textBoxCopyright.Multiline = true;
			this.textBoxCopyright.Name = "textBoxCopyright";
			this.textBoxCopyright.Size = new System.Drawing.Size( 346, 40 );
			this.textBoxCopyright.TabIndex = 3;
			this.textBoxCopyright.WordWrap = false;
			this.textBoxCopyright.TextChanged += new System.EventHandler( this.textBoxCopyright_TextChanged );
			//
			// labelCopyright
			//
			this.labelCopyright.AutoSize = true;
			this.labelCopyright.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
			this.labelCopyright.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelCopyright.Location = new System.Drawing.Point( 3, 92 );
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.Size = new System.Drawing.Size( 104, 13 );
			this.labelCopyright.TabIndex = 2;
			this.labelCopyright.Text = "Copyrighttext im Bild:";
			//
			// textBoxUrl
			//
			this.textBoxUrl.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
			            | System.Windows.Forms.AnchorStyles.Right ) );
			this.textBoxUrl.Location = new System.Drawing.Point( 6, 37 );
			this.textBoxUrl.Multiline = true;
			this.textBoxUrl.Name = "textBoxUrl";
			this.textBoxUrl.Size = new System.Drawing.Size( 346, 51 );
			this.textBoxUrl.TabIndex = 1;
			this.textBoxUrl.TextChanged += new System.EventHandler( this.textBoxUrl_TextChanged );
			//
			// labelImageFormat
			//
			this.labelImageFormat.AutoSize = true;
			this.labelImageFormat.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
			this.labelImageFormat.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelImageFormat.Location = new System.Drawing.Point( 3, 222 );
			this.labelImageFormat.Name = "labelImageFormat";
			this.labelImageFormat.Size = new System.Drawing.Size( 62, 13 );
			this.labelImageFormat.TabIndex = 4;
			this.labelImageFormat.Text = "Bildformate:";
			//
			// labelErrorFormat
			//
			this.labelErrorFormat.AutoSize = true;
			this.labelErrorFormat.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
			this.labelErrorFormat.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelErrorFormat.Location = new System.Drawing.Point( 3, 249 );
			this.labelErrorFormat.Name = "labelErrorFormat";
			this.labelErrorFormat.Size = new System.Drawing.Size( 74, 13 );
			this.labelErrorFormat.TabIndex = 6;
			this.labelErrorFormat.Text = "Fehlerformate:";
			//
			// comboBoxImageFormat
			//
			this.comboBoxImageFormat.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
			            | System.Windows.Forms.AnchorStyles.Right ) );
			this.comboBoxImageFormat.FormattingEnabled = true;
			this.comboBoxImageFormat.Location = new System.Drawing.Point( 83, 219 );
			this.comboBoxImageFormat.Name = "comboBoxImageFormat";
			this.comboBoxImageFormat.Size = new System.Drawing.Size( 269, 21 );
			this.comboBoxImageFormat.Sorted = true;
			this.comboBoxImageFormat.TabIndex = 5;
			this.comboBoxImageFormat.SelectedIndexChanged += new System.EventHandler( this.comboBoxImageFormat_SelectedIndexChanged );
			//
			// comboBoxErrorFormat
			//
			this.comboBoxErrorFormat.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
			            | System.Windows.Forms.AnchorStyles.Right ) );
			this.comboBoxErrorFormat.FormattingEnabled = true;
			this.comboBoxErrorFormat.Location = new System.Drawing.Point( 83, 246 );
			this.comboBoxErrorFormat.Name = "comboBoxErrorFormat";
			this.comboBoxErrorFormat.Size = new System.Drawing.Size( 269, 21 );
			this.comboBoxErrorFormat.Sorted = true;
			this.comboBoxErrorFormat.TabIndex = 7;
			this.comboBoxErrorFormat.SelectedIndexChanged += new System.EventHandler( this.comboBoxErrorFormat_SelectedIndexChanged );
			//
			// labelUrl
			//
			this.labelUrl.AutoSize = true;
			this.labelUrl.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
			this.labelUrl.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelUrl.Location = new System.Drawing.Point( 6, 21 );
			this.labelUrl.Name = "labelUrl";
			this.labelUrl.Size = new System.Drawing.Size( 32, 13 );
			this.labelUrl.TabIndex = 0;
			this.labelUrl.Text = "URL:";
			//
			// textBoxBis
			//
			this.textBoxBis.Location = new System.Drawing.Point( 280, 19 );
			this.textBoxBis.Name = "textBoxBis";
			this.textBoxBis.Size = new System.Drawing.Size( 72, 20 );
			this.textBoxBis.TabIndex = 14;
			this.textBoxBis.TextChanged += new System.EventHandler( this.textBoxBis_TextChanged );
			//
			// labelBis
			//
			this.labelBis.AutoSize = true;
			this.labelBis.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
			this.labelBis.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelBis.Location = new System.Drawing.Point( 239, 22 );
			this.labelBis.Name = "labelBis";
			this.labelBis.Size = new System.Drawing.Size( 35, 13 );
			this.labelBis.TabIndex = 13;
			this.labelBis.Text = "bis 1 :";
			//
			// textBoxVon
			//
			this.textBoxVon.Location = new System.Drawing.Point( 155, 19 );
			this.textBoxVon.Name = "textBoxVon";
			this.textBoxVon.Size = new System.Drawing.Size( 72, 20 );
			this.textBoxVon.TabIndex = 12;
			this.textBoxVon.TextChanged += new System.EventHandler( this.textBoxVon_TextChanged );
			//
			// checkBoxScaleBounds
			//
			this.checkBoxScaleBounds.AutoSize = true;
			this.checkBoxScaleBounds.Location = new System.Drawing.Point( 6, 21 );
			this.checkBoxScaleBounds.Name = "checkBoxScaleBounds";
			this.checkBoxScaleBounds.Size = new System.Drawing.Size( 143, 17 );
			this.checkBoxScaleBounds.TabIndex = 11;
			this.checkBoxScaleBounds.Text = "Maßstabsbereich von 1 :";
			this.checkBoxScaleBounds.UseVisualStyleBackColor = true;
			this.checkBoxScaleBounds.CheckedChanged += new System.EventHandler( this.checkBoxScaleBounds_CheckedChanged );
			//
			// imageList
			//
			this.imageList.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "imageList.ImageStream" ) ) );
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName( 0, "TreeViewEmpty.bmp" );
			this.imageList.Images.SetKeyName( 1, "TreeViewHaken.bmp" );
			this.imageList.Images.SetKeyName( 2, "TreeViewHakenTeilweise.bmp" );
			//
			// treeView
			//
			this.treeView.Anchor = ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
			            | System.Windows.Forms.AnchorStyles.Left )
			            | System.Windows.Forms.AnchorStyles.Right ) );
			this.treeView.ImageIndex = 0;
			this.treeView.ImageList = this.imageList;
			this.treeView.Location = new System.Drawing.Point( 8, 7 );
			this.treeView.Name = "treeView";
			this.treeView.SelectedImageIndex = 0;
			this.treeView.Size = new System.Drawing.Size( 259, 391 );
			this.treeView.TabIndex = 13;
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler( this.treeView_AfterSelect );
			this.treeView.KeyDown += new System.Windows.Forms.KeyEventHandler( this.treeView_KeyDown );
			this.treeView.MouseClick += new System.Windows.Forms.MouseEventHandler( this.treeView_MouseClick );
			this.treeView.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler( this.treeView_PreviewKeyDown );
			//
			// buttonOk
			//
			this.buttonOk.Anchor = ( (System.Windows.Forms.AnchorStyles.Bottom) | (System.Windows.Forms.AnchorStyles.Left) );
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonOk.Location = new System.Drawing.Point( 8, 404 );
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size( 140, 23 );
			this.buttonOk.TabIndex = 15;
			this.buttonOk.Text = "Auswahl übernehmen";
			this.buttonOk.UseVisualStyleBackColor = true;
			//
			// groupBoxLayer
			//
			this.groupBoxLayer.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
			            | System.Windows.Forms.AnchorStyles.Right ) );
			this.groupBoxLayer.Controls.Add( this.buttonUpdateLayer );
			this.groupBoxLayer.Controls.Add( this.textBoxBis );
			this.groupBoxLayer.Controls.Add( this.checkBoxScaleBounds );
			this.groupBoxLayer.Controls.Add( this.labelBis );
			this.groupBoxLayer.Controls.Add( this.textBoxVon );
			this.groupBoxLayer.Location = new System.Drawing.Point( 273, 321 );
			this.groupBoxLayer.Name = "groupBoxLayer";
			this.groupBoxLayer.Size = new System.Drawing.Size( 358, 78 );
			this.groupBoxLayer.TabIndex = 16;
			this.groupBoxLayer.TabStop = false;
			this.groupBoxLayer.Text = "Eigenschaften des Layers";
			//
			// buttonUpdateLayer
			//
			this.buttonUpdateLayer.Anchor = ( (System.Windows.Forms.AnchorStyles.Bottom) | (System.Windows.Forms.AnchorStyles.Left) );
			this.buttonUpdateLayer.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonUpdateLayer.Location = new System.Drawing.Point( 6, 47 );
			this.buttonUpdateLayer.Name = "buttonUpdateLayer";
			this.buttonUpdateLayer.Size = new System.Drawing.Size( 126, 23 );
			this.buttonUpdateLayer.TabIndex = 10;
			this.buttonUpdateLayer.Text = "Än&dern";
			this.buttonUpdateLayer.UseVisualStyleBackColor = true;
			this.buttonUpdateLayer.Click += new System.EventHandler( this.buttonUpdateLayer_Click );
			//
			// WmsBackgroundProviderDlgVerwaltung
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 639, 434 );
			this.Controls.Add( this.groupBoxLayer );
			this.Controls.Add( this.buttonOk );
			this.Controls.Add( this.groupBoxWMS );
			this.Controls.Add( this.treeView );
			this.Controls.Add( this.buttonClose );
			this.Controls.Add( this.buttonDelete );
			this.Controls.Add( this.buttonHelp );
			this.Controls.Add( this.buttonNew );
			this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size( 655, 473 );
			this.Name = "WmsBackgroundProviderDlgVerwaltung";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Verwaltung der WMS Layer";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.WmsBackgroundProviderDlgVerwaltung_FormClosing );
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.WmsBackgroundProviderDlgVerwaltung_FormClosed );
			this.Load += new System.EventHandler( this.WmsBackgroundProviderDlgVerwaltung_Load );
			this.groupBoxWMS.ResumeLayout( false );
			this.groupBoxWMS.PerformLayout();
			this.groupBoxLayer.ResumeLayout( false );
			this.groupBoxLayer.PerformLayout();
			this.ResumeLayout( false );
		}
		#endregion
	}
}
