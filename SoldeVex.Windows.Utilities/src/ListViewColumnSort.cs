using System;
using System.Collections;
using System.Windows.Forms;

using SoldeVex.Utilities;

namespace SoldeVex.Windows.Utilities
{
  ///***********************************************************************
  /// Allows setting the sorting behavior of SubItems column clicks in a ListView + ListViewItemSorter. 
  /// 
  /// For this to work as pretyped such that each column behaves in the way its usual
  /// data dictates, each column needs to be directed to the correct ListViewItemSorter
  /// class. Using Tag property on the columns when creating this will specify how the 
  /// column gets sorted. Example of column Tag usage to activate this feature: Tag="string".
  /// Available Tag options are: string, double, int, datetime, datetime/string.
  /// DateTime/string is to be used when sorting timestamps in string "d/M/yyyy H:m" format.

  public class ListViewColumnSort
  {
    //////////////////////////////////////////////
    // Members
    protected ListView m_listView;
    /// <summary>
    /// -1 means no column has been sorted yet.
    /// </summary>
    protected int m_lastColumn = -1;

    private Hashtable m_hashtable = new Hashtable();


    //////////////////////////////////////////////
    // Constructor
    public ListViewColumnSort(ListView listView)
    {
      // Assign listview handle
      m_listView = listView;
      // Clicks on columns without a usable Tag find no comparer and are ignored.
      m_listView.ColumnClick += new ColumnClickEventHandler(ListViewColumnClick); 

      foreach(ColumnHeader c in listView.Columns) {
        string s = c.Tag as string;
        if (Str.IsValid(s)) {
          ListViewItemComparer comparer = null;
          switch (s) {
          case "string": comparer = new ListViewItemComparer(); break;
          case "int": comparer = new ListViewIntegerComparer(); break;
          case "double": comparer = new ListViewDoubleComparer(); break;
          case "datetime": comparer = new ListViewDateTimeComparer(); break;
          case "datetime/string": comparer = new ListViewDateTimeStringComparer(); break;
          // A radioCheck column stores a null comparer and never sorts on click.
          case "radioCheck": break;
          }
          // Comparers are keyed by header text, so of two columns with the same text the later
          // one's comparer serves both.
          m_hashtable[c.Text] = comparer;
        }
      }
    }


    //////////////////////////////////////////////
    // Column sorting methods (Add after construction)
    public void ListViewColumnClick(object sender, ColumnClickEventArgs e)
    {
      ListViewColumnClick(sender, e, SortOrder.None);
    }

    /// <summary>
    /// SortOrder.None toggles the comparer's last direction. Each comparer keeps its own direction,
    /// so returning to a column flips it from where it was.
    /// </summary>
    public void ListViewColumnClick(object sender, ColumnClickEventArgs e, SortOrder sortOrder)
    {
      // Handle the column click event.
      ListView lv = sender as ListView; 
      String columnText = lv.Columns[e.Column].Text;
      if (Str.IsValid(columnText)) {
        ListViewItemComparer comparer = m_hashtable[columnText] as ListViewItemComparer;
        if (comparer != null) {
          Cursor.Current = Cursors.WaitCursor;

          // Set the column number that is to be sorted.
          comparer.Column = e.Column;

          // Set sorting order
          comparer.SortOrder = (sortOrder == SortOrder.None) ? comparer.NewSortOrder() : sortOrder;

          // Set list view item comparer.
          lv.ListViewItemSorter = comparer;
          
          // Perform the .NET global ListViewItemsSorter.
          lv.Sort();
          
          // Maintain last column.
          m_lastColumn = e.Column;

          Cursor.Current = Cursors.Default;
        }
      }
    }

    public int IndexOf(string columnName, int defaultValue)
    {
      foreach(ColumnHeader ch in m_listView.Columns) {
        if (ch.Name == columnName) return m_listView.Columns.IndexOf(ch);
      }
      return defaultValue;
    }

    public void OrderByColumn(string name, int defaultValue)
    {
      // An unknown name falls back to defaultValue as the column index.
      ListViewColumnClick(m_listView, new ColumnClickEventArgs(IndexOf(name, defaultValue)));
    }

    public string OrderedByColumn()
    {
      if (-1 < m_lastColumn && m_lastColumn < m_listView.Columns.Count)
        return m_listView.Columns[m_lastColumn].Name;
      return null;
    }
  }

  ///***********************************************************************
  /// Class for type string column clicks.
  /// 
  public class ListViewItemComparer : IComparer
  {
    //////////////////////////////////////////////
    // Members
    protected int m_column = 0;
    protected SortOrder m_sortOrder = SortOrder.None;

    public ListViewItemComparer()
		{
		}  

    public SortOrder NewSortOrder()
    {
      // From None the first toggle gives Ascending, and after that it alternates.
      m_sortOrder = (m_sortOrder == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
      return m_sortOrder;
    }

    public SortOrder SortOrder { set { m_sortOrder = value; } }

    public int Column { set { m_column = value; } }


    //////////////////////////////////////////////
    // Class specific compare method
    public virtual int Compare(object x, object y)
    {
      if (m_sortOrder == SortOrder.Ascending)
        return String.Compare(((ListViewItem)x).SubItems[m_column].Text, ((ListViewItem)y).SubItems[m_column].Text);
      return String.Compare(((ListViewItem)y).SubItems[m_column].Text, ((ListViewItem)x).SubItems[m_column].Text);
    }
  }

  ///***********************************************************************
  /// Compare class for type integer column clicks.
  /// 
  public class ListViewIntegerComparer : ListViewItemComparer
  {
    //////////////////////////////////////////////
    // Constructor
    public ListViewIntegerComparer()
    {
		}


    //////////////////////////////////////////////
    // Class specific compare method
    public override int Compare(object x, object y)
    {
      String tx = ((ListViewItem)x).SubItems[m_column].Text;
      String ty = ((ListViewItem)y).SubItems[m_column].Text;

			try {
        // Empty or "-" cells sort before numbers when ascending and after them when descending.
        if (tx=="-" || !Str.IsValid(tx)) 
          return (m_sortOrder == SortOrder.Ascending) ? -1 : 1;
        if (ty=="-" || !Str.IsValid(ty))
          return (m_sortOrder == SortOrder.Ascending) ? 1 : -1;
        if (m_sortOrder == SortOrder.Ascending)
          return Convert.ToInt32(((ListViewItem)x).SubItems[m_column].Text).CompareTo(Convert.ToInt32(((ListViewItem)y).SubItems[m_column].Text));
        return Convert.ToInt32(((ListViewItem)y).SubItems[m_column].Text).CompareTo(Convert.ToInt32(((ListViewItem)x).SubItems[m_column].Text));
			}
			catch {
				return 0; 
			}
    }
  }

  ///***********************************************************************
  /// Compare class for type double column clicks.
  /// 
  public class ListViewDoubleComparer : ListViewItemComparer
  {
    //////////////////////////////////////////////
    // Constructor
    public ListViewDoubleComparer()
    {
		}


    //////////////////////////////////////////////
    // Class specific compare method
    public override int Compare(object x, object y)
    {
      String tx = ((ListViewItem)x).SubItems[m_column].Text;
      String ty = ((ListViewItem)y).SubItems[m_column].Text;

			try {
        if (tx=="-" || !Str.IsValid(tx)) 
          return (m_sortOrder == SortOrder.Ascending) ? -1 : 1;
        if (ty=="-" || !Str.IsValid(ty))
          return (m_sortOrder == SortOrder.Ascending) ? 1 : -1;
        if (m_sortOrder == SortOrder.Ascending)
          return Math.Sign(Convert.ToDouble(((ListViewItem)x).SubItems[m_column].Text) - Convert.ToDouble(((ListViewItem)y).SubItems[m_column].Text));
        return Math.Sign(Convert.ToDouble(((ListViewItem)y).SubItems[m_column].Text) - Convert.ToDouble(((ListViewItem)x).SubItems[m_column].Text));
			}
			catch {
				return 0;
			}
    }
  }

  ///***********************************************************************
  /// Compare class for type DateTime column clicks (Tag=datetime).
  /// 
  public class ListViewDateTimeComparer : ListViewItemComparer
  {
    //////////////////////////////////////////////
    // Constructor
    public ListViewDateTimeComparer()
    {
    }


    //////////////////////////////////////////////
    // Class specific compare method
    public override int Compare(object x, object y)
    {
			try {
        // Compares the dates in the cells' text; a cell that is no date leaves the pair equal.
        DateTime xDT, yDT;
        if (DateTime.TryParse(((ListViewItem)x).SubItems[m_column].Text, out xDT) && DateTime.TryParse(((ListViewItem)y).SubItems[m_column].Text, out yDT) && xDT != yDT)
          return ((xDT < yDT) == (m_sortOrder == SortOrder.Ascending)) ? -1 : 1;
			}
			catch {
			}
			return 0;
		}
	}

  ///***********************************************************************
  /// Compare class for type DateTime column clicks (Tag=datetime/string): d/M/yyyy H:m.
  /// 
  public class ListViewDateTimeStringComparer : ListViewItemComparer
  {
    //////////////////////////////////////////////
    // Constructor
    public ListViewDateTimeStringComparer()
    {
    }


    //////////////////////////////////////////////
    // Class specific compare method
    public override int Compare(object x, object y)
    {
      String tx = ((ListViewItem)x).SubItems[m_column].Text;
      String ty = ((ListViewItem)y).SubItems[m_column].Text;
			try {
        DateTime xDT, yDT;
        // Parsing reads d/M/yyyy H:m. When either cell fails to parse, the pair counts as equal.
        if (DateTime.TryParseExact(tx, "d/M/yyyy H:m", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out xDT) &&
            DateTime.TryParseExact(ty, "d/M/yyyy H:m", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out yDT)) {
          if (xDT != yDT) return ((xDT < yDT) == (m_sortOrder == SortOrder.Ascending)) ? -1 : 1;
        }
			}
			catch {
			}
			return 0;
		}
	}
}
