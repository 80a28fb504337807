// Maperitive's main window: hosts the desktop, passes keys and dropped files to the main presenter.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brejc.Common.Events;
using Deska.EventHandling;
using Maperitive.Gui.Views;

namespace Maperitive.Gui.Forms
{
    public class MaperitiveMainForm : Form, IMaperitiveMainView
    {
        /// <summary>
        /// Saved when full screen is entered and restored when it is left. Leaving full screen
        /// without entering it first restores Normal.
        /// </summary>
        private FormWindowState stateBeforeFullScreen = FormWindowState.Normal;

        public MaperitiveMainForm()
        {
            this.Text = "Maperitive";
            this.Size = new Size(1200, 800);
            this.StartPosition = FormStartPosition.CenterScreen;
            // Lets the form see keys before the focused child control does, so KeyPressed
            // subscribers get them whichever control has focus.
            this.KeyPreview = true;
            this.AllowDrop = true;
            this.KeyDown += this.OnKeyDown;
            this.DragEnter += OnDragEnter;
            this.DragDrop += this.OnDragDrop;
            // Raised from every FormClosing, including the one caused by ExitApplication.
            // Subscribers cannot cancel the close through this event.
            this.FormClosing += (s, e) => this.BeforeClosed?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler BeforeClosed;

        public event EventHandler<KeyPressedEventArgs> KeyPressed;

        public event EventHandler<EventArgs<IList<string>>> FilesDragAndDrop;

        public void ToggleFullScreenMode(bool fullScreen)
        {
            this.RunOnGuiThread(() =>
            {
                if (fullScreen)
                {
                    this.stateBeforeFullScreen = this.WindowState;
                    this.FormBorderStyle = FormBorderStyle.None;
                    this.WindowState = FormWindowState.Normal;
                    // Passing through Normal makes the maximise take effect even when the window
                    // was already maximised, so the borderless window is sized to the whole screen
                    // again.
                    this.WindowState = FormWindowState.Maximized;
                }
                else
                {
                    this.FormBorderStyle = FormBorderStyle.Sizable;
                    this.WindowState = this.stateBeforeFullScreen;
                }
            });
        }

        public void ExitApplication()
        {
            // Close raises FormClosing, and with it BeforeClosed.
            this.RunOnGuiThread(this.Close);
        }

        private void RunOnGuiThread(Action action)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the action on the form's thread and returns without waiting
                // for it.
                this.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // With no subscribers, the key is left untouched for the focused control.
            if (this.KeyPressed == null)
            {
                return;
            }

            KeyPressedEventArgs args = new KeyPressedEventArgs(e.KeyData);
            this.KeyPressed(this, args);
            if (args.Handled)
            {
                e.Handled = true;
                // SuppressKeyPress also stops the KeyPress event, so a handled key never reaches
                // the focused control.
                e.SuppressKeyPress = true;
            }
        }

        private static void OnDragEnter(object sender, DragEventArgs e)
        {
            // Only file drops get the copy cursor; any other dragged data is refused.
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void OnDragDrop(object sender, DragEventArgs e)
        {
            // The "as" cast yields null for anything other than a string array. The event is
            // raised only when there are files and at least one subscriber.
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files != null && this.FilesDragAndDrop != null)
            {
                this.FilesDragAndDrop(this, new EventArgs<IList<string>>(files));
            }
        }
    }
}
