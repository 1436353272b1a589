/*
 * Simulates a native dialog. ShowSubmitDialog records one open dialog and logs it, and the static
 * Answer closes it and reports whether button 1 was chosen. Only one dialog is held, so showing a
 * new one replaces one that was never answered.
 */
using System;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Native
{
    /// <summary>
    /// 端末のダイアログ。開いているダイアログは Current で読め、ホストが Answer(ボタン) で答える (1 OK, 0 キャンセル)
    /// </summary>
    public class NativeDialogManager : GameSingleton<NativeDialogManager>
    {
        public class Dialog
        {
            public string Title;
            public string Message;
            public Action<bool> OnClosed;
        }

        private Dialog openDialog;

        // 開いているダイアログ (無ければ null)
        public static Dialog Current
        {
            get
            {
                // Current and Answer look the manager up with FindObjectOfType instead of
                // Instance, so they never create one and do nothing when none exists.
                NativeDialogManager manager = FindObjectOfType<NativeDialogManager>();
                return manager == null ? null : manager.openDialog;
            }
        }

        // OK ボタンだけのダイアログ
        public void ShowSubmitDialog(string message, Action<bool> onClosed)
        {
            this.openDialog = new Dialog { Title = string.Empty, Message = message, OnClosed = onClosed };
            Debug.Log("[NativeDialog] " + message + " [OK]");
        }

        public static void Answer(int button)
        {
            NativeDialogManager manager = FindObjectOfType<NativeDialogManager>();
            if (manager == null || manager.openDialog == null) return;

            Dialog dialog = manager.openDialog;
            // Cleared before the callback runs, so a dialog opened from inside the callback stays
            // open.
            manager.openDialog = null;
            Debug.Log("[NativeDialog] closed " + button);
            if (dialog.OnClosed != null)
            {
                // Any button value other than 1 is reported as false.
                dialog.OnClosed(button == 1);
            }
        }
    }
}
