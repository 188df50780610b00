/*
 * Shows a busy state on a WinForms control for the lifetime of a using block. Construction saves
 * and replaces the global cursor, sets the wait cursor on the control and its children down to a
 * chosen depth, and shows a child PictureBox named "busyAnimation" if one exists. Dispose undoes
 * each step from the saved state. If no control is given and no form is active, nothing changes
 * and Dispose does nothing.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace BackupScheduler
{
    public class UIBusy : IDisposable
    {
        private Control m_controlAnimation = null;
        private Control m_controlWhichIsBusy = null;
        private Cursor m_controlCursor = null;
        /// <summary>
        /// The root is visited at depth 1, so the default 0 changes no per-control cursor, only
        /// Cursor.Current; a depth of 2 covers the control and its direct children.
        /// </summary>
        private int m_nIncludeChildrenDepth = 0;
        private Hashtable m_oldCursors = new Hashtable();

        public UIBusy()
        {
            Set(null);
        }

        public UIBusy(Control controlWhichIsBusy)
        {
            Set(controlWhichIsBusy);
        }

        public UIBusy(Control controlWhichIsBusy, int nIncludeChildrenDepth)
        {
            m_nIncludeChildrenDepth = nIncludeChildrenDepth;
            Set(controlWhichIsBusy);
        }

        private void SetCursor(Control targetControl, int nDepth)
        {
            if (nDepth <= m_nIncludeChildrenDepth)
            {
                // Saved before overwriting so RestoreCursor can put the earlier value back on this
                // control.
                m_oldCursors[targetControl] = targetControl.Cursor;
                targetControl.Cursor = Cursors.WaitCursor;
                foreach (Control child in targetControl.Controls)
                {
                    SetCursor(child, nDepth + 1);
                }
            }
        }

        private void RestoreCursor(Control targetControl, int nDepth)
        {
            if (nDepth <= m_nIncludeChildrenDepth)
            {
                // Controls added after Set have no saved entry and keep their current cursor.
                if (m_oldCursors.Contains(targetControl))
                {
                    targetControl.Cursor = (Cursor)m_oldCursors[targetControl];
                }
                foreach (Control child in targetControl.Controls)
                {
                    RestoreCursor(child, nDepth + 1);
                }
            }
        }

        private void Set(Control controlWhichIsBusy)
        {
            if (controlWhichIsBusy == null)
            {
                // May still be null when no form of this application has focus.
                controlWhichIsBusy = Form.ActiveForm;
            }
            if (controlWhichIsBusy != null)
            {
                m_controlCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                // Only direct children are searched, and the first match wins.
                foreach (Control c in controlWhichIsBusy.Controls)
                {
                    PictureBox p = c as PictureBox;
                    if (p != null && p.Name.Equals("busyAnimation"))
                    {
                        m_controlAnimation = p;
                        break;
                    }
                }
                if (m_controlAnimation != null)
                {
                    m_controlAnimation.Visible = true;
                }
                SetCursor(controlWhichIsBusy, 1);
                // Invalidate followed by Update repaints at once instead of waiting for the
                // message loop.
                controlWhichIsBusy.Invalidate();
                controlWhichIsBusy.Update();
                m_controlWhichIsBusy = controlWhichIsBusy;
            }
        }

        #region IDisposable Members
        public void Dispose()
        {
            if (m_controlWhichIsBusy != null)
            {
                if (m_controlAnimation != null)
                {
                    m_controlAnimation.Visible = false;
                }
                // Restores the global cursor saved in Set.
                Cursor.Current = m_controlCursor;
                RestoreCursor(m_controlWhichIsBusy, 1);
                m_controlWhichIsBusy.Invalidate();
                m_controlWhichIsBusy.Update();
            }
        }
        #endregion IDisposable Members
    }
}
