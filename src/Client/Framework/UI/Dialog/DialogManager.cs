/*
 * Shows one text-based dialog at a time and builds its GameObject and four Text children on first
 * use. Each Show method wraps its typed callback into one Action<int, string>. OnClickButton hides
 * the dialog and then invokes that callback once, passing the input text only for Input dialogs.
 * The close frame is recorded so callers can treat the dialog as still open for the rest of that
 * frame.
 */
using System;
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Framework.UI.Dialog
{
    /// <summary>
    /// 画面のダイアログ (はい/いいえ、OK、入力)。開くのは一度に一つで、テキストとして見せる。
    /// ボタン (OnClickButton: 1 はい/OK、0 いいえ/キャンセル) で閉じてからコールバックを呼ぶ
    /// </summary>
    public class DialogManager : SceneSingleton<DialogManager>
    {
        public enum DialogType
        {
            YesNo,
            Ok,
            Input,
        }

        public DialogType type { get; private set; }

        private GameObject dialog;
        private Text titleText;
        private Text messageText;
        private Text inputText;
        private Text buttonText;
        private Action<int, string> onClosed;
        /// <summary>
        /// Starts at -1 so IsActive(true) cannot match before any dialog has closed.
        /// </summary>
        private int closedFrame = -1;

        /// <summary>
        /// ダイアログが開いているか。untilClosedFrame なら閉じたフレームの間も開いているとみなす
        /// (ダイアログを閉じたタップで後ろのボタンまで押さないように)
        /// </summary>
        public bool IsActive(bool untilClosedFrame = false)
        {
            if (dialog != null && dialog.activeSelf)
            {
                return true;
            }
            return untilClosedFrame && closedFrame == Time.frameCount;
        }

        public void ShowYesNoDialog(string title, string message, Action<int> onClosed)
        {
            // The yes/no result passes through and the input text is dropped.
            _Show(DialogType.YesNo, title, message, null, (result, text) => onClosed(result));
        }

        public void ShowOkDialog(string title, string message, Action onClosed)
        {
            _Show(DialogType.Ok, title, message, null, (result, text) => onClosed());
        }

        public void ShowInputDialog(string message, string defaultText, Action<int, string> onClosed)
        {
            // Input dialogs have no title, and a null default becomes empty.
            _Show(DialogType.Input, string.Empty, message, defaultText ?? string.Empty, onClosed);
        }

        public void SetInputText(string text)
        {
            // OnClickButton returns whatever this text holds when an Input dialog closes.
            inputText.text = text;
        }

        /// <summary>
        /// ボタンが押された。OK ダイアログの結果はいつも 1
        /// </summary>
        public void OnClickButton(int result)
        {
            // Clicks with no open dialog are ignored, so a second click cannot run the callback
            // twice.
            if (!IsActive())
            {
                return;
            }
            if (type == DialogType.Ok)
            {
                result = 1;
            }
            dialog.SetActive(false);
            closedFrame = Time.frameCount;
            Debug.Log("[dialog] closed " + result);
            var callback = onClosed;
            // Cleared before invoking, so a dialog opened inside the callback keeps its own
            // callback.
            onClosed = null;
            callback(result, type == DialogType.Input ? inputText.text : null);
        }

        private void _Show(DialogType type, string title, string message, string input, Action<int, string> onClosed)
        {
            // Created on the first Show only; later calls reuse the same objects.
            if (dialog == null)
            {
                dialog = new GameObject("Dialog");
                dialog.transform.SetParent(transform);
                titleText = _CreateText("DialogTitle");
                messageText = _CreateText("DialogMessage");
                inputText = _CreateText("DialogInput");
                buttonText = _CreateText("DialogButtons");
            }
            this.type = type;
            // Showing while a dialog is open replaces the pending callback, so the earlier one is
            // not called.
            this.onClosed = onClosed;
            titleText.text = title;
            messageText.text = message;
            inputText.text = input ?? string.Empty;
            // The input line is hidden for Yes/No and OK dialogs.
            inputText.gameObject.SetActive(type == DialogType.Input);
            buttonText.text = type == DialogType.Ok ? "[1] OK" : type == DialogType.YesNo ? "[1] Yes  [0] No" : "[1] OK  [0] Cancel";
            dialog.SetActive(true);
            Debug.Log("[dialog] " + (string.IsNullOrEmpty(title) ? "" : title + " : ") + message + (type == DialogType.Input ? " [" + inputText.text + "]" : "") + "  " + buttonText.text);
        }

        private Text _CreateText(string name)
        {
            var item = new GameObject(name);
            item.transform.SetParent(dialog.transform);
            return item.AddComponent<Text>();
        }
    }
}
