/*
 * Gathers WinForms helpers whose only shared state is a log4net logger. The message-box wrappers
 * all go through two private Message overloads, which move the call onto an owning Form's UI
 * thread and use the owner's text as the title. Fonts round-trip through semicolon-separated text
 * with five fields: GetFont(Font) writes it and GetFont(string) reads it. The other helpers search
 * control trees, link radio buttons to Tag strings, insert into numeric combo boxes, keep a form
 * on the union of all screens and restore splitter positions. Several of them catch failures and
 * fall back or log instead of throwing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

using SoldeVex.Utilities;

namespace SoldeVex.Windows.Utilities
{
  public class FormUtilities
  {
    //Properties
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    //Form
    /// <summary>
    /// Return the text of a Form
    /// </summary>
    /// <param name="win32WindowI">Form IWin32Window interface</param>
    /// <returns>The text in the title of the Form</returns>
    public static string GetWin32Text(IWin32Window win32WindowI)
    {
      try {
        // Uses the window directly when it is a Control, and otherwise looks up the managed
        // Control for its handle. A null window, or a handle with no managed Control, throws
        // inside the try, so the title comes back empty.
        Control c = (win32WindowI is Control) ? win32WindowI as Control : Control.FromHandle(win32WindowI.Handle); return c.Text;
      } catch {
      } return "";
    }

    //Delegates
    private delegate DialogResult OnMessage1(IWin32Window win32WindowI, string text, MessageBoxButtons mbb, MessageBoxIcon icon);
    private delegate DialogResult OnMessage2(IWin32Window win32WindowI, string text, MessageBoxButtons mbb, MessageBoxIcon icon, MessageBoxDefaultButton defButton);
    private static DialogResult Message(IWin32Window win32WindowI, string text, MessageBoxButtons mbb, MessageBoxIcon icon)
    {
      // When called off the Form's UI thread, the call re-enters this same overload through Invoke
      // so the box runs on that thread, and its DialogResult comes back as the boxed return value.
      if (win32WindowI is Form && (win32WindowI as Form).InvokeRequired)
        return (DialogResult)(win32WindowI as Form).Invoke(new OnMessage1(Message), new object[] { win32WindowI, text, mbb, icon });
      // A null owner gets an unowned box whose title is the empty string from GetWin32Text.
      return (win32WindowI == null) ?
        MessageBox.Show(text,                  GetWin32Text(win32WindowI), mbb, icon) :
        MessageBox.Show(win32WindowI, text,    GetWin32Text(win32WindowI), mbb, icon); 
    }
    private static DialogResult Message(IWin32Window win32WindowI, string text, MessageBoxButtons mbb, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
    {
      if (win32WindowI is Form && (win32WindowI as Form).InvokeRequired)
        return (DialogResult)(win32WindowI as Form).Invoke(new OnMessage2(Message), new object[] { win32WindowI, text, mbb, icon, defButton });
      return MessageBox.Show(win32WindowI, text, GetWin32Text(win32WindowI), mbb, icon, defButton);
    }
    
    ///***********************************************************************
    /// Standard Message and Action
    
    public static void Alert(IWin32Window form, string text)
    {
      // Shows an Error icon with a single OK button; the result is not needed.
      Message(form, text, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public static void Alert(IWin32Window form, Exception ex)
    {
      Alert(form, ex.Message);
    }

    public static void Info(IWin32Window form, string text)
    {
      Message(form, text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    public static bool OKCancel(IWin32Window form, string text, bool fOK = true)
    {
      // fOK true makes OK (Button1) the default and false makes Cancel the default; only a
      // DialogResult of OK returns true.
      MessageBoxDefaultButton mbdb = (fOK) ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2;
      return (Message(form, text, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, mbdb) == DialogResult.OK);
    }

    public static bool OKCancel(IWin32Window form, Exception ex)
    {
      return OKCancel(form, ex.Message);
    }

    public static DialogResult YesNoCancel(IWin32Window form, string text)
    {
      return Message(form, text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
    }

    public static DialogResult YesNoCancel(IWin32Window form, string text, MessageBoxDefaultButton defButton)
    {
      return Message(form, text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, defButton);
    }

    public static bool Ask(IWin32Window form, string text, bool fDefault)
    {
      // Follows the same pattern as OKCancel: fDefault picks Yes or No as the default, and only
      // Yes returns true.
      MessageBoxDefaultButton mbdb = (fDefault) ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2;
      return (Message(form, text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, mbdb) == DialogResult.Yes);
    }

    public static bool Ask(IWin32Window form, string text)
    {
      return Ask(form, text, true);
    }

    /// <summary>
    /// When ShowDialog throws, reopens the dialog once with the starting font rounded to a whole
    /// point size, for example 9.75 becomes 10. Returns null when the user cancels, or when the
    /// dialog fails again or had no starting font to round.
    /// </summary>
    public static Font GetFont(IWin32Window win32Window, Font font)
    {
      // The using block disposes the dialog on every exit, including the return from inside the
      // loop.
      using (FontDialog fontDlg = new FontDialog()) {
        if (font != null) fontDlg.Font = font;
        while (true) {
          try {
            if (fontDlg.ShowDialog(win32Window) == DialogResult.OK) return fontDlg.Font;
          } 
          catch {
            // Without a starting font nothing changes between attempts, and the rounded font is
            // tried once only, so the loop ends.
            if (font != null) {
              int newSize = (int)Math.Round(font.Size, 0);
              fontDlg.Font = new Font(font.Name, newSize);
              font = null;
              continue;
            }
          }
          break;
        }
      }
      return null;
    }

    public static Font GetFont(string sfont) 
    {
      Font f = null;
      if (!String.IsNullOrEmpty(sfont)) {
        // Expects the five fields GetFont(Font) writes: name, family, size, bold flag and italic
        // flag. The family field is not read. Any other field count, or a null or empty string,
        // yields null.
        string[] split = sfont.Split(';');
        if (split.Length == 5) {
          FontStyle fs = FontStyle.Regular;
          // Only the exact text "1" sets a style; Bold is assigned first and Italic is ORed onto
          // it.
          if (split[3] == "1") fs = FontStyle.Bold;
          if (split[4] == "1") fs |=  FontStyle.Italic;
          f = new Font(split[0], (float)Str.ToDouble(split[2]), fs);
        }
      }
      return f;
    }

    public static string GetFont(Font font)
    {
      string s = null;
      // Size is written with two decimals and any comma swapped for a dot, so a bold 9.75 pt Arial
      // gives "Arial;Arial;9.75;1;0" even where the culture writes "9,75".
      if (font != null) s = font.Name + ";" + font.FontFamily.Name + ";" + String.Format("{0:F2}", font.Size).Replace(',', '.') + ";" + (font.Bold ? "1" : "0") + ";" + (font.Italic ? "1" : "0");
      return s;
    }
    
    /// <summary>
    /// Given a *Control* object using its Parent and its Name property, 
    /// searches the Parent hierarchy for a control with the same Name property value
    /// </summary>
    /// <param name="control">The control object</param>
    /// <param name="name">Name of the parent searched</param>
    /// <returns>Control with same Name if found else null</returns>
    public static Control ParentFromName(Control control, string name)
    {
      // The walk starts at the control itself, so that control is returned when its own Name
      // matches; otherwise each Parent is tested up to the top.
      for (; control!=null; control = control.Parent) { 
        if (control.Name == name) return control;
      }
      return null;
    }

    public static Control[] ControlsFromParent(Control parent, Type[] typesToIgnore = null)
    {
      List<Control> controls = new List<Control>();
      // Collects every descendant of parent, but never parent itself.
      foreach(Control c in parent.Controls) FindControls(controls, c, typesToIgnore);
      return controls.ToArray();
    }

    private static void FindControls(List<Control> controls, Control parent, Type[] typesToIgnore)
    {
      if (parent!=null) {
        // Children are gathered before the control itself, so each control comes after all of its
        // descendants in the result.
        foreach(Control c in parent.Controls) FindControls(controls, c, typesToIgnore);
      }

      bool fIgnore = false;
      if (typesToIgnore != null) {
        Type tparent = parent.GetType();
        foreach(Type t in typesToIgnore) {
          // Types are matched exactly, so subclasses of an ignored type are kept. An ignored
          // control's children are still collected, because the recursion runs first.
          if (tparent == t) {
            fIgnore = true;
            break;
          }
        }
      }
      if (fIgnore==false) controls.Add(parent);
    }

    /// <summary>
    /// Updates the status of radio buttons contained in a parent control.
    /// The first radio in the list whose tag property equals the lookup string
    /// is checked. 
    /// </summary>
    public static bool RadioButtonFromTag(Control parentControl, string tagContents)
    {
      // Only direct children are searched, so radio buttons inside a nested container are not
      // found.
      foreach(Control cc in parentControl.Controls) {
        if (cc is RadioButton) {
          string s = (cc as RadioButton).Tag as string;
          if (Str.IsValidEqual(s, tagContents)) {
            (cc as RadioButton).Checked = true;
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Returns the string of the tag contents from the first checked radio in the parent control
    /// </summary>
    public static string RadioButtonToTag(Control parentControl)
    {
      RadioButton rb = RadioButtonChecked(parentControl);
      // A checked radio button whose Tag is not a string gives null, the same as when no radio
      // button is checked.
      return (rb==null) ? null : rb.Tag as string;
    }

    public static RadioButton RadioButtonChecked(Control parentControl)
    {
      foreach(Control cc in parentControl.Controls) {
        if (cc is RadioButton && (cc as RadioButton).Checked) return cc as RadioButton;
      }
      return null;
    }

    public static ListViewItem SelectedListViewItem(ListView listView)
    {
      // Returns null unless exactly one item is selected, so a selection of two items also gives
      // null.
      if (listView != null && listView.SelectedItems!=null && listView.SelectedItems.Count==1) return listView.SelectedItems[0];
      return null;
    }

    public static DateTime? DateTimeDialog(Form parentForm, DateTime? dtmOnStartUp, string hintText)
    {
      // The dialog is disposed after its DateTime is read; any result other than OK returns null.
      using (var dlg = new DlgDateTime(dtmOnStartUp, hintText))
        if (dlg.ShowDialog(parentForm) == DialogResult.OK)
          return dlg.DateTime;
      return null;
    }

    public static void CenterCursor(Control control)
    {
      if (control != null) {
        int x = control.Width/2;
        int y = control.Height/2;
        // The point is the centre of the control's client area, for example 20,10 for a 40 by 20
        // control, converted to screen coordinates.
        Cursor.Position = control.PointToScreen(new Point(x,y));
      }
    }

    public static int ComboBoxSortedInsertInt32(ComboBox comboBox, int value, bool fDuplicates)
    {
      // If an item's text already equals the value, nothing is inserted and that item's index is
      // returned.
      int idx = comboBox.FindStringExact(value.ToString());

      if (idx == -1) {
        try {
          for (int i = 0; i < comboBox.Items.Count; i++) {
            // Inserts before the first item that is numerically greater; for example, 7 goes into
            // 1, 5, 9 at index 2, which is returned. An item that Convert cannot read throws and
            // ends the scan, leaving the index at -1.
            if (Convert.ToInt32(comboBox.Items[i]) > value) {
              comboBox.Items.Insert(idx = i, value.ToString());
              break;
            }
          }
        } catch {
        }
      }
      return idx;
    }

    public static int ComboBoxSortedInsertInt32(ComboBox comboBox, int value)
    { 
      return ComboBoxSortedInsertInt32(comboBox, value, false);
    }

    public static void AdjustPositionAndSize(Form form, int posx, int posy, int width, int height)
    {
      try {
				// Builds the bounding rectangle of all screens, starting from screen 0 and
				// widening it by each further screen.
				Screen[] screens = Screen.AllScreens;
        int lenScreens = (screens == null) ? 0 : screens.Length;
				if (lenScreens > 0) {
					Screen screen = Screen.AllScreens[0];
          int left, right, top, bottom;
          left = screen.Bounds.Left;
          right = screen.Bounds.Right;
          top = screen.Bounds.Top;
          bottom = screen.Bounds.Bottom;

          for (int i=1; i<lenScreens; i++) {
            screen = Screen.AllScreens[i];
            int ileft, iright, itop, ibottom;
            ileft = screen.Bounds.Left;
            iright = screen.Bounds.Right;
            itop= screen.Bounds.Top;
            ibottom = screen.Bounds.Bottom;
            if (ileft < left) left = ileft;
            if (iright > right) right = iright;
            if (itop < top) top = itop;
            if (ibottom > bottom) bottom = ibottom;
          }

          // The requested size is capped to that rectangle's width and height.
          if (width > right - left) width = right - left;
          if (height > bottom - top) height = bottom - top;
          if (width != form.Width || height != form.Height) {
            // The form is returned to Normal state before the new size is set.
            if (form.WindowState == FormWindowState.Maximized || form.WindowState == FormWindowState.Minimized)
              form.WindowState = FormWindowState.Normal; 
            form.Size = new Size(width, height);
          }
          // At least 150 pixels of the form stay inside the left edge and 50 inside the right. For
          // example, left 0, width 800 and posx -700 give -50 < 0, so posx becomes -650. The top
          // is clamped, and at least 50 pixels stay above the bottom.
          if (posx + width - 150 < left) posx = left - width + 150;
          if (posx + 50 > right) posx = right - 50;
          if (posy < top) posy = top;
          if (posy + 50 > bottom) posy = bottom - 50;
          form.Location = new Point(posx, posy);
				}
        else {
          // When no screens are reported, or when anything above throws, Windows picks the
          // location.
          form.StartPosition = FormStartPosition.WindowsDefaultLocation;
        }
      }
      catch {
        form.StartPosition = FormStartPosition.WindowsDefaultLocation;
      }
    }

    public static void Noop()
    {
    }

    public static void SetSplitterDistance(SplitContainer splitContainer, string splitterDistance)
    {
      try {
        // Anything thrown here is logged as a warning.
        SetSplitterDistance(splitContainer, Str.ToInt32(splitterDistance));
      } catch (Exception exc) {
        log.Warn(exc);
      }
    }

    public static void SetSplitterDistance(SplitContainer splitContainer, int splitterDistance)
    {
      try {
        // Horizontal orientation stacks the panels, so heights are measured; the vertical branch
        // below mirrors this with widths.
        if (splitContainer.Orientation == Orientation.Horizontal) {
          int whole = splitContainer.Height;
          switch (splitContainer.FixedPanel) {
          case FixedPanel.Panel1:
            int panel1 = splitContainer.Panel1.Height;
            // With Panel1 fixed, only a distance larger than Panel1's current height is applied;
            // for example, 150 against 100 is applied, while 80 is ignored.
            if (splitterDistance > panel1) splitContainer.SplitterDistance = splitterDistance;
            break;
          case FixedPanel.Panel2:
            int panel2 = splitContainer.Panel2.Height;
            // With Panel2 fixed, the distance must be less than where Panel2 now starts; a whole
            // of 400 and a Panel2 of 100 accept anything below 300.
            if (splitterDistance < whole - panel2) splitContainer.SplitterDistance = splitterDistance;
            break;
          case FixedPanel.None:
            // With no fixed panel, the splitter must stay at least 20 pixels from either edge, so
            // a whole of 400 allows 20 through 380.
            if (20 <= splitterDistance && splitterDistance <= whole - 20) splitContainer.SplitterDistance = splitterDistance;
            break;
          }
        }
        else {
          int whole = splitContainer.Width;
          switch (splitContainer.FixedPanel) {
          case FixedPanel.Panel1:
            int panel1 = splitContainer.Panel1.Width;
            if (splitterDistance > panel1) splitContainer.SplitterDistance = splitterDistance;
            break;
          case FixedPanel.Panel2:
            int panel2 = splitContainer.Panel2.Width;
            if (splitterDistance < whole - panel2) splitContainer.SplitterDistance = splitterDistance;
            break;
          case FixedPanel.None:
            if (20 <= splitterDistance && splitterDistance <= whole - 20) splitContainer.SplitterDistance = splitterDistance;
            break;
          }
        }
      } catch (Exception exc) {
        // Exceptions from setting SplitterDistance are logged as warnings instead of thrown.
        log.Warn(exc);
      }
    }
  }
}
